/*
 * Runs a three-stage attack: prepare, spawn, then wait. The first Attack call readies the spike
 * spawner, a tower position for each configured tower type and a far empty cell for an octopus,
 * which it previews. The second call spawns the towers, the spikes and the octopus. Later calls
 * return false while any octopus spawned here is alive. Once the death callbacks bring the count
 * to zero, spikes and towers are destroyed and Attack returns true. SetAttackDifficulty must run
 * before the first Attack, because it fills eTowers.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Monsters;
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class ElectroSpikesCreator : MonoBehaviour, IAttackPattern
    {
        [SerializeField]
        GameObject octopusPrefab;
        /// <summary>
        /// Set by SetAttackDifficulty to 1, 2 or 4.
        /// </summary>
        int spikesAmount = 1;
        /// <summary>
        /// A null value means no position was found for that tower, and CreateTower skips it.
        /// </summary>
        Dictionary<ETower, Vector2?> towerPoints = new Dictionary<ETower, Vector2?>();

        private Battle.BattleManager _battleManager;
        private bool prepared;
        private int createdEnemies;
        private bool delayed;
        private List<Vector2> spikesPositionsList;
        private SpikesSpawner spikesSpawner;
        private TowerSpawner towerSpawner;

        /// <summary>
        /// Tower types placed each cycle, filled by SetTowersDifficulty and overridable by
        /// subclasses.
        /// </summary>
        protected ETower[] eTowers;
        public GameObject preview;
        private CornerPointCalculator cornerPointCalculator;
        private Vector2? octopusSpawnPoint;

        public void Init()
        {
            _battleManager = GetComponentInParent<Battle.BattleManager>();
            cornerPointCalculator = GetComponent<CornerPointCalculator>();
            spikesSpawner = GetComponent<SpikesSpawner>();
            towerSpawner = GetComponent<TowerSpawner>();
        }

        public bool Attack()
        {
            // The wait stage ends only when every counted octopus has died. If none was spawned,
            // it ends on the first call.
            if (delayed)
            {
                if (createdEnemies > 0)
                {
                    return false;
                }
                spikesSpawner.DestroySpikes();
                towerSpawner.DestroyTowers();
                delayed = false;
                return true;
            }
            if (prepared)
            {
                CreateSpikes();
                delayed = true;
                return false;
            }
            PrepareSpikes();
            return false;
        }

        private void OnCreateEnemy(GameObject obj)
        {
            createdEnemies++;
            // The count drops when the octopus's DeathEvent fires its callback.
            obj.GetComponentInChildren<DeathEvent>().SetCallback(() => createdEnemies--);
        }

        private void PrepareSpikes()
        {
            spikesSpawner.Prepare();
            // Cleared first because Dictionary.Add throws on a key already present from the
            // previous cycle.
            towerPoints.Clear();
            foreach (var eTower in eTowers)
            {
                towerPoints.Add(eTower, towerSpawner.Prepare(eTower));
            }
            octopusSpawnPoint = cornerPointCalculator.GetEmptyFarCell();
            // With no free far cell, the preview stays hidden and no octopus spawns this cycle.
            if (octopusSpawnPoint is Vector2 pos)
            {
                preview.transform.position = pos;
                preview.SetActive(true);
            }
            prepared = true;
        }


        private void CreateTower()
        {
            foreach (var pair in towerPoints)
            {
                if (pair.Value is Vector2 pos)
                {
                    towerSpawner.Spawn(pair.Key, pos);
                }
            }
        }

        private void CreateSpikes()
        {
            CreateTower();
            preview.SetActive(false);
            spikesSpawner.Spawn();
            if (octopusSpawnPoint is Vector2 pos)
            {
                CreateOctopus(pos);
            }
            prepared = false;
        }

        /// <summary>
        /// Returns null without spawning or counting when the player's next position equals the
        /// spawn point, whether measured with or without the battle transform offset. The wait
        /// stage is then not held by an octopus.
        /// </summary>
        private GameObject CreateOctopus(Vector2 pos)
        {
            var bt = _battleManager.BattleGround.BattleTransform;
            var worldPos = pos + (Vector2)bt.transform.position;
            if (Mathf.Approximately(Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, worldPos), 0)){
                return null;
            }
            if (Mathf.Approximately(Vector2.Distance(_battleManager.BattleGround.PlayerNextPos, pos),0))
            {
                return null;
            }
            // The effect and the instance both use pos, with the instance parented to the battle
            // transform.
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, pos);
            var obj = Instantiate(octopusPrefab, pos, Quaternion.identity, bt);
            _battleManager.Register(obj.GetComponentInChildren<Battle.IMonster>());
            OnCreateEnemy(obj);
            return obj;
        }

        public void SetAttackDifficulty(AttackDifficulty difficulty)
        {
            SetTowersDifficulty(difficulty);
            switch (difficulty)
            {
                case AttackDifficulty.medium:
                    spikesAmount = 2;
                    break;
                case AttackDifficulty.hard:
                    spikesAmount = 4;
                    break;

                default:
                    spikesAmount = 1;
                    break;
            }
        }

        public virtual void SetTowersDifficulty(AttackDifficulty difficulty)
        {
            // Easy and any other value give no towers, medium one shield tower, and hard a shield
            // and a confuse tower.
            switch (difficulty)
            {
                case AttackDifficulty.medium:
                    eTowers = new ETower[] { ETower.shield };
                    break;
                case AttackDifficulty.hard:
                    eTowers = new ETower[] { ETower.shield, ETower.confuse };
                    break;

                default:
                    eTowers = new ETower[] { };
                    break;
            }
        }
    }
}
