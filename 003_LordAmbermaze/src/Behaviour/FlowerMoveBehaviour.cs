using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// A calm flower stays put and grows minions. Every _spawnDelay turns, while fewer than
    /// _maxMinions are alive, it marks a free cell beside it with a preview; the next turn a minion
    /// grows there, controlled by this flower, unless the cell was taken meanwhile.
    /// </summary>
    public class FlowerMoveBehaviour : MonoBehaviour, IBehaviour
    {
        public GameObject _minionPrefab;
        public GameObject _minionPreviewPrefab;

        [SerializeField] private int _spawnDelay = 3;
        [SerializeField] private int _maxMinions = 2;

        protected ICharacterEngine _characterEngine;
        protected Transform _moveTransform;
        protected IBattleManager _battleManager;

        private GameObject _preview;
        private int _turnsSinceSpawn;
        private int _aliveMinions;

        public Vector2 MoveVector => Vector2.zero;
        public int MovesRemain { get; private set; }

        public virtual void Init(Transform moveTransform, ICharacterEngine characterEngine, ITileChecker tileChecker)
        {
            _characterEngine = characterEngine;
            _moveTransform = moveTransform;
            _battleManager = moveTransform.GetComponentInParent<IBattleManager>();
            RefreshMoveSteps();
        }

        public void MakeMove()
        {
            if (MovesRemain < 1)
                return;

            if (_preview != null)
            {
                var pos = (Vector2)_preview.transform.position;
                RemovePreview();
                _turnsSinceSpawn = 0;
                if (IsFree(pos))
                    SpawnMinion(pos);
            }
            else if (++_turnsSinceSpawn >= _spawnDelay && _aliveMinions < _maxMinions)
            {
                PlacePreview();
            }

            _characterEngine.Wait();
        }

        /// <summary>
        /// The cells a minion may grow on: the four beside the flower.
        /// </summary>
        protected virtual IEnumerable<Vector2> GetSpawnCells()
        {
            Vector2 pos = _moveTransform.position;
            return new[] { pos + Vector2.up, pos + Vector2.down, pos + Vector2.left, pos + Vector2.right };
        }

        private bool IsFree(Vector2 pos)
        {
            var battleGround = _battleManager.BattleGround;
            return battleGround.GetTileData(pos).slotType == SlotType.Empty
                   && battleGround.GetTileCharCollider(pos) == null
                   && Vector2.Distance(battleGround.PlayerNextPos, pos) > 0.1f;
        }

        private void PlacePreview()
        {
            var cells = GetSpawnCells().Where(IsFree).ToList();
            if (cells.Count == 0)
                return;
            var pos = cells[Random.Range(0, cells.Count)];
            _preview = Instantiate(_minionPreviewPrefab, pos, Quaternion.identity, _battleManager.BattleGround.BattleTransform);
        }

        /// <summary>
        /// The minion learns its controller before it is registered, since registering initialises
        /// it.
        /// </summary>
        private void SpawnMinion(Vector2 pos)
        {
            EffectsManager.Instance.CreateEffect(EffectType.magic_apear, pos);
            var minion = Instantiate(_minionPrefab, pos, Quaternion.identity, _battleManager.BattleGround.BattleTransform);
            minion.GetComponentInChildren<IDependencyBehaviour>()?.SetControlMonster(_moveTransform.gameObject);
            minion.GetComponentInChildren<Monsters.DeathEvent>()?.SetCallback(() => _aliveMinions--);
            _battleManager.Register(minion.GetComponent<IMonster>());
            _aliveMinions++;
        }

        private void RemovePreview()
        {
            if (_preview != null)
                Destroy(_preview);
            _preview = null;
        }

        private void OnDisable()
        {
            RemovePreview();
        }

        public bool Wait()
        {
            return false;
        }

        public void OnMoveDone()
        {
        }

        public void SpendMove(bool all)
        {
            MovesRemain -= all ? MovesRemain : 1;
        }

        public void RefreshMoveSteps()
        {
            MovesRemain = 1;
        }

        /// <summary>
        /// A flower turning aggro drops its pending minion.
        /// </summary>
        public void OnChangeState(bool active)
        {
            if (!active)
                RemovePreview();
        }
    }
}
