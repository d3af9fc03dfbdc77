/*
 * Runs a warned attack that spawns suck monsters on scattered arena cells, optionally with towers,
 * over repeated Attack calls. The first call picks sucksAmount spread-out cells, shows previews
 * there and asks TowerSpawner for a place for each tower type. The second call spawns the towers
 * and the sucks and turns every second suck to a random direction. Later calls return false until
 * all sucks have died; then the towers are destroyed and true is returned. SetAttackDifficulty
 * must run before the first preparation because eTowers is only assigned there. Init must also run
 * first to find the battle manager and the TowerSpawner on the same object.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using WELSANIA.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Monsters;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class SuckCreator : MonoBehaviour, IAttackPattern
    {
        [SerializeField] private GameObject suckPrefab;
        [SerializeField] private GameObject suckPreviewPrefab;
        private List<GameObject> suckPreviews = new List<GameObject>();
    
        private List<Vector2> sucksCells;
        protected int sucksAmount = 3;
        /// <summary>
        /// Arena bounds in coordinates local to the battle transform; they define the grid of
        /// candidate cells.
        /// </summary>
        private Vector2 fieldMin = new Vector2(-4.5f, -2.5f);
        private Vector2 fieldMax = new Vector2(4.5f, 1.5f);
        /// <summary>
        /// Chosen tower position for each type, or null when TowerSpawner found no place; it is
        /// refilled on every preparation.
        /// </summary>
        private Dictionary<ETower, Vector2?> towerPoints = new();
        
        private BattleManager _battleManager;
    
        private bool prepared;
        private int createdEnemies;
        private bool delayed;
        private TowerSpawner towerSpawner;
        protected ETower[] eTowers;

        public void Init()
        {
            _battleManager = GetComponentInParent<BattleManager>();
            towerSpawner = GetComponent<TowerSpawner>();
        }

        public bool Attack() 
        {
            // Towers outlive the sucks and are destroyed only once createdEnemies reaches 0.
            if (delayed)
            {
                if (createdEnemies > 0) return false;
                towerSpawner.DestroyTowers();
                delayed = false;
                return true;
            }
            if (prepared) 
            {
                CreateSucks();
                delayed = true;
                return false;
            }
            PrepareSucks();
            return false;
        }

        private void OnCreateEnemy(GameObject obj)
        {
            createdEnemies++;
            obj.GetComponent<DeathEvent>().SetCallback(() => createdEnemies--);
        }

        private void PrepareSucks()
        {
            // The positions are local to the battle transform, so its position is added for both
            // previews and spawns.
            sucksCells = GetEvenlyDistributedPositions(sucksAmount);

            var battleTransform = _battleManager.BattleGround.BattleTransform;
            for (var i = 0; i < sucksCells.Count; i++)
            {
                var cell = sucksCells[i];
                var sprite = GetPreview(i);
                sprite.transform.position = cell + (Vector2)battleTransform.transform.position;
                sprite.SetActive(true);
            }

            // The dictionary is cleared before refilling because Dictionary.Add throws on a key
            // that is already present.
            towerPoints.Clear();
            foreach (var towerType in eTowers)
            {
                towerPoints.Add(towerType, towerSpawner.Prepare(towerType));
            }
            
            prepared = true;
        }

        private GameObject GetPreview(int idx)
        {
            if (idx < suckPreviews.Count) return suckPreviews[idx];
            
            var preview = Instantiate(suckPreviewPrefab, transform);
            suckPreviews.Add(preview);
            return preview;
        }

        /// <summary>
        /// Makes three passes over one shuffled grid, each looser than the last. The first pass
        /// avoids the row, the column and the eight neighbours of every chosen cell. The second
        /// avoids only the neighbours. The third takes any free cell. The result is shorter than
        /// count only when the grid has fewer cells.
        /// </summary>
        private List<Vector2> GetEvenlyDistributedPositions(int count)
        {
            var minX = Mathf.FloorToInt(fieldMin.x);
            var maxX = Mathf.CeilToInt(fieldMax.x) - 1;
            var minY = Mathf.FloorToInt(fieldMin.y);
            // With bounds (-4.5,-2.5) to (4.5,1.5): x runs from -5 to 4 and y from -3 to 1, giving
            // 10 × 5 = 50 cells.
            var maxY = Mathf.CeilToInt(fieldMax.y) - 1;

            var allCells = new List<Vector2Int>();
            for (var x = minX; x <= maxX; x++)
            {
                for (var y = minY; y <= maxY; y++)
                {
                    allCells.Add(new Vector2Int(x, y));
                }
            }

            // Shuffling makes every pass visit cells in a random order, so the layout changes
            // between rounds.
            Shuffle(allCells);
            var result = new List<Vector2Int>();
            foreach (var cell in allCells)
            {
                // Because no two cells may share a row, this pass yields at most 5 cells, one per
                // y value; hard difficulty's 7 therefore always reaches the second pass.
                if (!result.Exists(other =>
                        (Mathf.Abs(other.x - cell.x) <= 1 && Mathf.Abs(other.y - cell.y) <= 1)
                        || other.x == cell.x || other.y == cell.y))
                {
                    result.Add(cell);
                    if (result.Count >= count)
                        break;
                }
            }
            
            if (result.Count < count)
            {
                foreach (var cell in allCells)
                {
                    if (result.Contains(cell))
                        continue;

                    var isAdjacent = result.Exists(other =>
                        Mathf.Abs(other.x - cell.x) <= 1 && Mathf.Abs(other.y - cell.y) <= 1);
                    
                    if (isAdjacent) continue;
                        
                    result.Add(cell);
                    if (result.Count >= count)
                        break;
                }
            }

            if (result.Count < count)
            {
                foreach (var cell in allCells)
                {
                    if (result.Contains(cell))
                        continue;
                    
                    result.Add(cell);
                    if (result.Count >= count)
                        break;
                }
            }
            
            // Adding 0.5 moves each cell to its centre; e.g. cell (-5,-3) becomes (-4.5,-2.5),
            // which is fieldMin.
            return result.ConvertAll(c => new Vector2(c.x + 0.5f, c.y + 0.5f));
        }
    
        private void Shuffle<T>(List<T> list)
        {
            // Fisher–Yates: each index is swapped with a random index at or below it; integer
            // Random.Range excludes its max, so i + 1 lets index i stay where it is.
            for (var i = list.Count - 1; i > 0; i--)
            {
                var randomIndex = Random.Range(0, i + 1);
            
                var temp = list[i];
                list[i] = list[randomIndex];
                list[randomIndex] = temp;
            }
        }

        private void HidePreviews()
        {
            foreach (var preview in suckPreviews)
            {
                preview.SetActive(false);
            }
        }

        private void CreateTower()
        {
            foreach (var pair in towerPoints)
            {
                // Only tower types that received a position are spawned.
                if(pair.Value is {} pos)
                    towerSpawner.Spawn(pair.Key, pos);
            }
        }
        
        private void CreateSucks()
        {
            HidePreviews();
            CreateTower();
            
            var i = 0;
            foreach (var cell in sucksCells)
            {
                // i counts every cell, including skipped ones, so the 2nd, 4th and later
                // even-numbered cells get a direction whenever they spawn.
                i++;
                var newSuck = CreateSuck(cell);
                if (i % 2 == 0 && newSuck != null)
                {
                    InitObj(newSuck);
                }
            }

            prepared = false;
        }

        protected virtual void InitObj(GameObject obj)
        {
            // Integer Random.Range excludes 4, so the value is 0 to 3, cast to a direction.
            var random = Random.Range(0, 4);
            obj.GetComponent<ArcherBehaviour>().SetDirection((EMoveDirection)random);
        }

        private GameObject CreateSuck(Vector2 pos)
        {
            var battleTransform = _battleManager.BattleGround.BattleTransform;

            var realPos = pos + (Vector2)battleTransform.transform.position;
            // Skips the cell where the player will stand, compared both as a world position and as
            // the raw local position; a skipped cell returns null and is not counted.
            var distToPlayer = Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, realPos);
            if (Mathf.Approximately(distToPlayer, 0))
            {
                return null;
            }
            
             distToPlayer = Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, pos);
             if (Mathf.Approximately(distToPlayer, 0))
             {
                 return null;
             }

             Singleton<EffectsManager>.Instance.CreateEffect(EffectType.magic_apear, pos + (Vector2)battleTransform.transform.position);
             var newSuck = Instantiate(suckPrefab, pos + (Vector2)battleTransform.transform.position, Quaternion.identity,
                 battleTransform);
             // Registered with the battle manager, then counted, so Attack waits for it.
             _battleManager.Register(newSuck.GetComponent<IMonster>());

             OnCreateEnemy(newSuck);
             
             return newSuck;
        }

        public virtual void SetAttackDifficulty(AttackDifficulty difficulty)
        {
            // Towers are set first. Then the counts follow: medium gives 4 sucks with a shield
            // tower, hard gives 7 with shield and confuse, and any other value gives 2 with no
            // towers.
            SetTowersDifficulty(difficulty);

            switch (difficulty)
            {
                case AttackDifficulty.medium:
                    sucksAmount = 4;
                    break;
                case AttackDifficulty.hard:
                    sucksAmount = 7;
                    break;
                default:
                    sucksAmount = 2;
                    break;
            }
        }

        public virtual void SetTowersDifficulty(AttackDifficulty difficulty)
        {
            switch (difficulty)
            {
                case AttackDifficulty.medium:
                    eTowers = new[] { ETower.shield };
                    break;
                case AttackDifficulty.hard:
                    eTowers = new[] { ETower.shield, ETower.confuse };
                    break;
                default:
                    eTowers = new ETower[]{};
                    break;
            }
        }
    }
}
