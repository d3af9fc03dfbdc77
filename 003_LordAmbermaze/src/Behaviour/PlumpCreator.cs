/*
 * Spawns plump monsters on the four cells around the player as a warned attack that advances over
 * repeated Attack calls. The first call shows previews around the player's current cell. The next
 * call hides them and spawns plumps around the player's next cell. Later calls return false until
 * every spawned plump has died; then one call returns true and the cycle can start again. The
 * prepared and delayed flags record the step, and createdEnemies counts the live plumps through
 * death callbacks. Init must run before Attack because it caches the battle manager and the main
 * character's transform.
 */
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player;
using UnityEngine;


namespace LordAmbermaze.Behaviour
{
    public class PlumpCreator : MonoBehaviour, IAttackPattern
    {
        [SerializeField] private GameObject plumpPrefab;
        [SerializeField] private GameObject plumpPreviewPrefab;
        /// <summary>
        /// Pool of preview objects reused by index from round to round; it only grows, so extra
        /// entries stay hidden rather than destroyed.
        /// </summary>
        private List<GameObject> plumpPreviews = new List<GameObject>();
    
        private List<Vector2> plumpsCells;
        protected int plumpsAmount = 3;
        private Vector2 fieldMin = new Vector2(-5.5f, -2.5f);
        private Vector2 fieldMax = new Vector2(5.5f, 1.5f);
    
        private BattleManager _battleManager;
        private Transform _mainCharacterTransform;
    
        private bool prepared;
        private int createdEnemies;
        private bool delayed;

        public void Init()
        {
            _battleManager = GetComponentInParent<BattleManager>();
            _mainCharacterTransform = _battleManager.GetComponentInChildren<MainCharacter>().transform;
        }

        /// <summary>
        /// Three-step cycle: the first call previews and returns false, the second spawns and
        /// returns false, and later calls return false while createdEnemies is above 0; the first
        /// call that finds it at 0 clears delayed and returns true.
        /// </summary>
        public bool Attack() 
        {
            if (delayed)
            {
                // If every cell was skipped at spawn time, no plump was counted, so the call right
                // after spawning already finishes the attack.
                if (createdEnemies > 0) return false;
                delayed = false;
                return true;
            }
            if (prepared) 
            {
                CreatePlumps();
                delayed = true;
                return false;
            }
            PreparePlumps();
            return false;
        }

        private void OnCreateEnemy(GameObject obj)
        {
            // The counter rises here and falls in the DeathEvent callback, which lets Attack wait
            // for every plump from this round.
            createdEnemies++;
            obj.GetComponent<DeathEvent>().SetCallback(() => createdEnemies--);
        }

        private void PreparePlumps()
        {
            plumpsCells = GetAroundCells(_battleManager.BattleGround.PlayerCurPos);
        
            for (var i = 0; i < plumpsCells.Count; i++)
            {
                var cell = plumpsCells[i];
                var plump = GetPreview(i);
                plump.transform.position = cell;
                plump.SetActive(true);
            }
        
            prepared = true;
        }

        private GameObject GetPreview(int idx)
        {
            if (idx < plumpPreviews.Count) return plumpPreviews[idx];
            
            var preview = Instantiate(plumpPreviewPrefab, transform);
            // The preview is reparented under the main character, so it moves with that transform
            // after its position is set.
            preview.transform.SetParent(_mainCharacterTransform);
            plumpPreviews.Add(preview);
            return preview;
        }

        /// <summary>
        /// Returns the neighbours in the order down, up, left, right, with no bounds or wall check;
        /// e.g. (2,1) gives (2,0), (2,2), (1,1), (3,1).
        /// </summary>
        private List<Vector2> GetAroundCells(Vector2 playerPos)
        {
            var res = new List<Vector2>();

            foreach (var direction in new []
                     {Vector2.down, Vector2.up, Vector2.left, Vector2.right})
            {
                res.Add(playerPos + direction);
            }

            return res;
        }

        private void HidePreviews()
        {
            foreach (var preview in plumpPreviews)
            {
                preview.SetActive(false);
            }
        }

        private void CreatePlumps()
        {
            HidePreviews();
            // Cells are recomputed from the player's next position rather than reused from the
            // preview, so the plumps surround the cell the player is moving to.
            plumpsCells = GetAroundCells(_battleManager.BattleGround.PlayerNextPos);

            foreach (var cell in plumpsCells)
            {
                CreatePlump(cell);
            }
        
            prepared = false;
        }
    
        protected virtual void InitObj(GameObject obj)
        {
            // Integer Random.Range excludes its upper bound, so this yields 0 to 3, one of four
            // direction values.
            var random = Random.Range(0, 4);
            obj.GetComponent<ArcherBehaviour>().SetDirection((EMoveDirection)random);
        }

        private GameObject CreatePlump(Vector2 pos)
        {
            var battleTransform = _battleManager.BattleGround.BattleTransform;

            // The cell is skipped if it matches the player's next position, whether offset by the
            // battle transform or taken raw; Mathf.Approximately absorbs float error. A skipped
            // cell returns null and is never counted.
            var realPos = pos + (Vector2)battleTransform.transform.position;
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
            
            var slot = _battleManager.BattleGround.GetTileData(pos);
            // Wall tiles are skipped as well, so fewer than four plumps can appear.
            if (slot.slotType == SlotType.Wall)
            {
                return null;
            }

            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.magic_apear, pos); 
            // Instantiate with a parent still puts the object at pos in world space.
            var newPlump = Instantiate(plumpPrefab, pos, Quaternion.identity,
                battleTransform);
            _battleManager.Register(newPlump.GetComponent<IMonster>());
        
            OnCreateEnemy(newPlump);
        
            return newPlump;
        }

        /// <summary>
        /// Difficulty has no effect in this class; the method is virtual so subclasses can override
        /// it.
        /// </summary>
        public virtual void SetAttackDifficulty(AttackDifficulty difficulty)
        {
        }
    }
}
