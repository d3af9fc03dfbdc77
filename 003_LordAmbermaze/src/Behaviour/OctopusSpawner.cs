/*
 * Spawns an enemy at a far empty cell in two steps. Prepare finds the cell, moves the preview
 * there and returns it, or null. Spawn then hides the preview, plays an appear effect, creates the
 * prefab under the battle transform, registers it as a monster and counts it until its DeathEvent
 * fires. Start must have run first, since it caches the components both methods use.
 */
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Monsters;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class OctopusSpawner : MonoBehaviour
    {
        public GameObject prefab;
        public GameObject preview;

        private CornerPointCalculator cornerPointCalculator;
        private BattleManager battleManager;
        private int createdEnemies;

        void Start()
        {
            cornerPointCalculator = GetComponent<CornerPointCalculator>();
            battleManager = GetComponentInParent<BattleManager>();
        }

        public Vector2? Prepare() {
            var spawnPoint = cornerPointCalculator.GetEmptyFarCell();
            // When no cell is found, the preview is left as it was and null is returned.
            if (spawnPoint is not Vector2 pos)
            {
                return null;
            }
            preview.transform.position = pos;
            preview.gameObject.SetActive(true);
            return spawnPoint;
        }

        public void Spawn(Vector2 spawnPoint) {
            preview.gameObject.SetActive(false);
            var bt = battleManager.BattleGround.BattleTransform;
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, spawnPoint);
            var obj = Instantiate(prefab, spawnPoint, Quaternion.identity, bt);
            battleManager.Register(obj.GetComponent<IMonster>());
            OnCreateEnemy(obj);
        }


        private void OnCreateEnemy(GameObject obj)
        {
            createdEnemies++;
            // Decrements the live count when this enemy's DeathEvent invokes the callback.
            obj.GetComponent<DeathEvent>().SetCallback(() => { createdEnemies--; });
        }
    }
}
