/*
 * Runs a two-step bomber summon. The first Attack call picks one random grid cell away from the
 * player and shows a preview there. The next call spawns the bomber on that cell. Later calls
 * return false until it dies, then true. bombersCells carries the chosen world positions from the
 * preview step to the spawn step. createdEnemies, changed on spawn and on death, tells Attack when
 * the cycle is over.
 */
using UnityEngine;
using LordAmbermaze.Battle;
using System.Collections.Generic;
using LordAmbermaze.Effects;
using WELSANIA.Core;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using LordAmbermaze.Core;

namespace LordAmbermaze.Behaviour
{
    public class BomberCreator : MonoBehaviour, IAttackPattern
    {
        [SerializeField] GameObject bomberPrefab;
        List<Vector2> bombersCells;
        /// <summary>
        /// The grid is 12 by 7 cells starting at gridOrigin, so offsets run from x -5.5 to 5.5 and
        /// y -3.5 to 2.5 around the battle transform.
        /// </summary>
        int gridWidth = 12;
        int gridHeight = 7;
        Vector2 gridOrigin = new Vector2(-5.5f,-3.5f);
        BattleManager _battleManager;
        [SerializeField] GameObject[] bomberPreviews;
        [System.NonSerialized] bool prepared;
        private int createdEnemies;
        private bool delayed;
        /// <summary>
        /// Candidates closer than this to the player's next cell are redrawn; with the player at
        /// offset (-5.5, -3.5), the cell at (5.5, 2.5) is about 12.5 away and is accepted.
        /// </summary>
        float minDistance = 7f;

        public void Init()
        {
            _battleManager = GetComponentInParent<BattleManager>();
        }

        public bool Attack()
        {
            if (delayed)
            {
                if (createdEnemies > 0)
                    return false;
                else
                {
                    delayed = false;
                    return true;
                }
            }
            else
            {
                if (prepared)
                {
                    CreateBombers();
                    delayed = true;
                    return false;
                }
                else
                {
                    PrepareBombers();
                    return false;
                }
            }
        }

        private void OnCreateEnemy(GameObject obj)
        {
            createdEnemies++;
            // Uses GetComponent rather than GetComponentInChildren, so DeathEvent and IMonster
            // must sit on the prefab's root object.
            obj.GetComponent<DeathEvent>().SetCallback(() => createdEnemies--);
        }
        private void PrepareBombers()
        {
            bombersCells = GetBomberPositions();
            for (int i = 0; i < bombersCells.Count; i ++)
            {
                Vector2 pos = bombersCells[i];
                GameObject preview = bomberPreviews[i];
                // Bomber cells are already world positions, so the preview is placed without
                // adding the battle transform's position.
                preview.transform.position = pos;
                preview.SetActive(true);
            }
            prepared = true;
        }
        private List<Vector2> GetBomberPositions()
        {
            Vector2 realPos;
            var parent = _battleManager.BattleGround.BattleTransform;
            var playerPos = _battleManager.BattleGround.PlayerNextPos;
            // The loop draws at most 11 random candidates; the 12th pass drops its draw and uses
            // the fixed offset (6.5, 2.5) as is, with no distance check.
            int tries = 0;
            do
            {
                var rand_x = Random.Range(0, gridWidth);
                var rand_y = Random.Range(0, gridHeight);
                var x = gridOrigin.x + rand_x;
                var y = gridOrigin.y + rand_y;
                realPos = new Vector2(x,y) + (Vector2)parent.position;
                if (tries > 10)
                {
                    realPos = new Vector2(6.5f, 2.5f) + (Vector2)parent.position;
                    break;
                }
                else
                    tries++;
            }
            while (Mathf.Approximately(Vector2.Distance(playerPos, realPos), 0) || Vector2.Distance(realPos, playerPos) < minDistance);
            var list = new List<Vector2>();
            list.Add(realPos);
            return list;
        }
        private void HidePreviews()
        {
            foreach (var p in bomberPreviews)
            {
                p.SetActive(false);
            }
        }
        private void CreateBombers()
        {
            HidePreviews();
            foreach (var pos in bombersCells)
            {
                CreateBomber(pos);
            }
            prepared = false;
        }
        private GameObject CreateBomber(Vector2 pos)
        {
            var parent = _battleManager.BattleGround.BattleTransform;
            var realPos = pos - (Vector2)parent.transform.position;
            if (Mathf.Approximately(Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, realPos), 0))
                return null;//невозможно создать монстра на клетке игрока
            if (Mathf.Approximately(Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, pos), 0))
                return null;//невозможно создать монстра на клетке игрока
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, pos);
            var obj = Instantiate(bomberPrefab, pos, Quaternion.identity, parent);
            _battleManager.Register(obj.GetComponent<IMonster>());
            OnCreateEnemy(obj);
            return obj;
        }

        /// <summary>
        /// Difficulty has no effect here; GetBomberPositions always returns exactly one cell.
        /// </summary>
        public void SetAttackDifficulty(AttackDifficulty difficulty)
        {
        }
    }
}
