/*
 * Spawns a prefab monster at four points around a target when CreateMinionsBossCutscene is raised.
 * Start finds the battle manager and ground in the target's parents and subscribes, and OnEnable
 * and OnDisable keep that subscription in step with the object's active state. Each spawn plays an
 * appearance effect, parents the monster under the battle transform and registers it with the
 * manager.
 */
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using UnityEngine;

namespace LordAmbermaze.Cutscenes
{
    public class MonsterAroundCreator : MonoBehaviour
    {
        [SerializeField]
        private GameObject _monsterPrefab;
        [SerializeField]
        private Transform _targetTransform;

        /// <summary>
        /// One-unit offsets: a target at (3, 2) gets monsters at (3, 3), (3, 1), (2, 2) and (4, 2).
        /// </summary>
        private readonly Vector2[] _deltaPoses = { Vector2.up, Vector2.down, Vector2.left, Vector2.right };

        private IBattleManager _battleManager;
        private IBattleGround _battleGround;

        private void Start()
        {
            _battleManager = _targetTransform.GetComponentInParent<IBattleManager>();
            _battleGround = _targetTransform.GetComponentInParent<IBattleGround>();
            EventManager.StartListening("CreateMinionsBossCutscene", CreateMinions);
        }

        private void OnEnable()
        {
            // On the first enable Start has not run yet and subscribes itself.
            if (_battleManager != null)
                EventManager.StartListening("CreateMinionsBossCutscene", CreateMinions);
        }

        private void OnDisable()
        {
            EventManager.StopListening("CreateMinionsBossCutscene", CreateMinions);
        }

        public void CreateMinions()
        {
            Vector2 targetPos = _targetTransform.position;
            foreach (Vector2 delta in _deltaPoses)
            {
                CreateMinion(targetPos + delta);
            }
        }

        private void CreateMinion(Vector2 pos)
        {
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.magic_apear, pos);
            // The spawned object is registered through its IMonster component.
            var monster = Instantiate(_monsterPrefab, pos, Quaternion.identity, _battleGround.BattleTransform).GetComponent<IMonster>();
            _battleManager.Register(monster);
        }
    }
}
