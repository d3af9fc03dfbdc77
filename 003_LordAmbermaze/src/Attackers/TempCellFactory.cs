using LordAmbermaze.Battle;
using LordAmbermaze.Pools;
using UnityEngine;

namespace LordAmbermaze.Projectiles
{
    /// <summary>
    /// Takes the creator's temporary cells from the pool and puts them at an offset from the
    /// creator, under the battle ground.
    /// </summary>
    public class TempCellFactory : MonoBehaviour, ITempCellFactory
    {
        [SerializeField] private TempCellType _tempCellType;

        private IBattleManager _battleManager;
        private Transform _moveTransform;

        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _battleManager = battleManager;
            _moveTransform = moveTransform;
        }

        /// <summary>
        /// Null when the pool has no cells of this type.
        /// </summary>
        public GameObject CreateTempCell(Vector2 offset)
        {
            Vector2 pos = (Vector2)_moveTransform.position + offset;
            return TempCellsManager.Instance.CreateTempCell(_tempCellType, pos, _battleManager.BattleGround.BattleTransform);
        }
    }
}
