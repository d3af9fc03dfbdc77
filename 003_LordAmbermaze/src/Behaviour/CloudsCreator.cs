/*
 * Runs a two-step cloud summon. A diagonal line of cloud cells is chosen, and a copy mirrored
 * across the battle's x position is added. Both sets are previewed on one call and spawned on the
 * next. Mirrored clouds are reflected, and every second cloud in each set has its move vector
 * flipped, so neighbours move in opposite directions. As in the other creators, Attack returns
 * true only after all spawned clouds have died. createdEnemies is lowered through each cloud's
 * DeathEvent callback.
 */
using UnityEngine;
using LordAmbermaze.Battle;
using System.Collections.Generic;
using LordAmbermaze.Effects;
using WELSANIA.Core;
using LordAmbermaze.Monsters;
using LordAmbermaze.Monsters.MoveBehaviour;
using System.Linq;
using LordAmbermaze.Core;

namespace LordAmbermaze.Behaviour
{
    public class CloudsCreator : MonoBehaviour, IAttackPattern
    {
        [SerializeField] GameObject cloudPrefab;
        List<Vector2> cloudsCells;
        List<Vector2> invertedCells;
        float minY = -3.5f;
        float minX = -5.5f;
        float maxX = 0.5f;
        BattleManager _battleManager;
        [SerializeField] GameObject[] cloudPreviews;
        [System.NonSerialized] bool prepared;
        private int createdEnemies;
        private bool delayed;
        /// <summary>
        /// Stays 2 until SetAttackDifficulty runs, which sets 1, 3 or 4.
        /// </summary>
        int cloudsAmount = 2;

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
                    CreateClouds(cloudsCells, false);
                    CreateClouds(invertedCells, true);                    
                    delayed = true;
                    return false;
                }
                else
                {
                    PrepareClouds();
                    return false;
                }
            }
        }

        private void OnCreateEnemy(GameObject obj)
        {
            createdEnemies++;
            obj.GetComponent<DeathEvent>().SetCallback(() => createdEnemies--);
        }
        private void PrepareClouds()
        {
            cloudsCells = GetCloudPositions();
            var battleLocalPos = _battleManager.BattleGround.BattleTransform.transform.localPosition;
            // Mirrors each x around 2 * battle local x; with local x 0, the cell (-3.5, -3.5)
            // becomes (3.5, -3.5) while y is kept.
            invertedCells = cloudsCells.Select(clodCell => new Vector2(2*battleLocalPos.x - clodCell.x, clodCell.y)).ToList();
            CreateCloudsPreview(cloudsCells);
            // Mirrored previews start at index 7 of cloudPreviews, so the two sets use separate
            // preview objects.
            CreateCloudsPreview(invertedCells, 7);
            prepared = true;
        }
        private void CreateCloudsPreview(List<Vector2> cells, int startPos = 0)
        {
            var parent = _battleManager.BattleGround.BattleTransform;
            for (int i = 0; i < cells.Count && i < cloudPreviews.Length; i ++)
            {
                Vector2 pos = cells[i];
                GameObject preview = cloudPreviews[i+ startPos];
                preview.transform.position = pos + (Vector2)parent.transform.position;
                preview.SetActive(true);
            }
        }
        private List<Vector2> GetCloudPositions()
        {
            var list = new List<Vector2>();
            // maxX - minX is 6, and the integer Random.Range excludes its upper bound, so the
            // start x is -5.5 to -0.5. With a draw of 2 and three clouds, the cells are (-3.5,
            // -3.5), (-2.5, -2.5) and (-1.5, -1.5).
            int width = (int)(maxX - minX);
            var x_rand = Random.Range(0, width);
            var startPos = new Vector2(minX + x_rand, minY);
            for (int i = 0; i < cloudsAmount; i++)
            {
                list.Add(startPos + Vector2.one*i);
            }
            return list;
        }
        private void HidePreviews()
        {
            foreach (var p in cloudPreviews)
            {
                p.SetActive(false);
            }
        }
        private void CreateClouds(List<Vector2> cellsList, bool reflected = false)
        {
            HidePreviews();
            var count = 0;
            foreach (var pos in cellsList)
            {
                // count rises before the null check, so a cloud skipped on the player's cell still
                // shifts the parity. The parity restarts for each list.
                count++;
                var cloud = CreateCloud(pos);
                if (cloud == null)
                    continue;
                var b = cloud.GetComponent<BehaviourTwoWays>();
                // Only clouds from the mirrored list call Reflect; Attack passes true just for
                // invertedCells.
                if (reflected)
                    b.Reflect();
                if (count%2 == 0)
                {
                    if (cloud != null)
                        b.FlipMoveVector();
                }
            }
            prepared = false;
        }
        private GameObject CreateCloud(Vector2 pos)
        {
            var parent = _battleManager.BattleGround.BattleTransform;
            var realPos = pos + (Vector2)parent.transform.position;
            if (Mathf.Approximately(Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, realPos), 0))
                return null;//невозможно создать монстра на клетке игрока
            if (Mathf.Approximately(Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, pos), 0))
                return null;//невозможно создать монстра на клетке игрока
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, pos + (Vector2)parent.transform.position);
            var obj = Instantiate(cloudPrefab, pos + (Vector2)parent.transform.position, Quaternion.identity, parent);
            _battleManager.Register(obj.GetComponent<IMonster>());
            OnCreateEnemy(obj);
            return obj;
        }

        public void SetAttackDifficulty(AttackDifficulty difficulty)
        {
            cloudsAmount = difficulty switch
            {
                AttackDifficulty.medium => 3,
                AttackDifficulty.hard => 4,
                _ => 1
            };
        }
    }
}
