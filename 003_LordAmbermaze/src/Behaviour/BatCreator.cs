/*
 * Runs a two-step bat summon for a battle. The first Attack call shows preview markers on randomly
 * chosen corner cells. The next call spawns bats on those same cells and registers them with the
 * BattleManager. Later calls wait until every spawned bat has died. A living-bat counter, raised
 * on spawn and lowered by each bat's death callback, decides when the attack ends. Init must run
 * before Attack, because every step reads the battle ground through _battleManager.
 */
using UnityEngine;
using LordAmbermaze.Battle;
using System.Collections.Generic;
using WELSANIA.Core;
using System.Linq;
using LordAmbermaze.Effects;
using LordAmbermaze.Monsters;
using LordAmbermaze.Core;

namespace LordAmbermaze.Behaviour
{
    public class BatCreator : MonoBehaviour, IAttackPattern
    {
        [SerializeField] GameObject batPrefab;
        BattleManager _battleManager;
        [SerializeField] GameObject[] batPreviews;
        [System.NonSerialized] bool prepared;
        private int createdEnemies;
        private bool delayed;

        /// <summary>
        /// How many corners get a bat; SetAttackDifficulty sets 1, 2 or 4, so batPreviews needs at
        /// least that many entries.
        /// </summary>
        int batsAmount = 1;
        /// <summary>
        /// Offsets from the battle transform, one per corner; with the battle transform at (10, 0)
        /// the first entry lands at (4.5, -2.5) in world space.
        /// </summary>
        Vector2[] batPositions = new Vector2[]
        {
            new Vector2(-5f-0.5f,-2f-0.5f),
            new Vector2(5f+0.5f,-2f-0.5f),
            new Vector2(5f+0.5f,2f-0.5f),
            new Vector2(-5f-0.5f,2f-0.5f)
        };
        List<Vector2> batsPositionsList;
        public void Init()
        {
            _battleManager = GetComponentInParent<BattleManager>();
        }

        /// <summary>
        /// Cycle per call: prepare (false), spawn (false), wait (false while any bat lives), then
        /// true once all are dead; the call after true starts a new cycle.
        /// </summary>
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
                    CreateBats();
                    delayed = true;
                    return false;
                }
                else
                {
                    PrepareBats();
                    return false;
                }
            }
        }

        private void OnCreateEnemy(GameObject obj)
        {
            createdEnemies++;
            // The death callback is what lets the delayed branch of Attack finish, so the prefab
            // needs a DeathEvent somewhere under its root.
            obj.GetComponentInChildren<DeathEvent>().SetCallback(() => createdEnemies--);
        }

        private void PrepareBats()
        {
            var parent = _battleManager.BattleGround.BattleTransform;
            batsPositionsList = batPositions.ToList();
            // After shuffling, the first batsAmount entries are the corners used for both the
            // previews and the later spawns.
            batsPositionsList.Shuffle();
            for (int i = 0; i < batsAmount; i++)
            {
                Vector2 pos = batsPositionsList[i];
                GameObject preview = batPreviews[i];
                preview.transform.position = pos+(Vector2)parent.transform.position;
                preview.SetActive(true);
            }
            prepared = true;
        }
        private void HidePreviews()
        {
            foreach(var p in batPreviews)
            {
                p.SetActive(false);
            }
        }
        private void CreateBats()
        {
            HidePreviews();
            for (int i = 0; i < batsAmount; i ++)
            {
                Vector2 pos = batsPositionsList[i];
                CreateBat(pos);
            }
            prepared = false;
        }
        private GameObject CreateBat(Vector2 pos)
        {
            var parent = _battleManager.BattleGround.BattleTransform;
            var realPos = pos + (Vector2)parent.transform.position;
            // No bat spawns on the player's next cell; such a skipped bat is never counted, so the
            // attack can end with fewer bats.
            if (Mathf.Approximately(Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, realPos), 0))
                return null;
            if (Mathf.Approximately(Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, pos), 0))
                return null;
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, pos + (Vector2)parent.transform.position);
            var obj = Instantiate(batPrefab, pos + (Vector2)parent.transform.position, Quaternion.identity, parent);
            _battleManager.Register(obj.GetComponentInChildren<IMonster>());
            OnCreateEnemy(obj);
            return obj;
        }

        public void SetAttackDifficulty(AttackDifficulty difficulty)
        {
            switch (difficulty)
            {
                case AttackDifficulty.medium:
                    batsAmount = 2;
                    break;
                case AttackDifficulty.hard:
                    batsAmount = 4;
                    break;
                default:
                    batsAmount = 1;
                    break;
            }
        }
    }
}
