using System.Linq;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Effects
{
    /// <summary>
    /// Shows an effect on each cell at a fire vector from this object, skipping cells whose tile
    /// blocks it. Attackers run it through Execute when their attack lands.
    /// </summary>
    public class MultiEffectConditional : MonoBehaviour, IPooledEffect
    {
        [SerializeField] protected Vector2[] _fireVectors;
        [SerializeField] protected EffectType effectType;
        [SerializeField] protected bool _setAngle;
        [SerializeField] private SlotType[] _blockingSlots = { SlotType.Wall };

        protected IBattleGround _battleGround;

        public GameObject GetObj => gameObject;

        protected virtual void Awake()
        {
            _battleGround = GetComponentInParent<IBattleGround>();
        }

        public void Init(IEffectPool effectPool)
        {
        }

        public void Execute(Material material = null)
        {
            foreach (var fireVector in _fireVectors)
            {
                var pos = (Vector2)transform.position + fireVector;
                if (_battleGround != null && _blockingSlots.Contains(_battleGround.GetTileData(pos).slotType))
                    continue;
                CallEffect(pos, fireVector);
            }
        }

        /// <summary>
        /// The effect is turned to the fire vector when _setAngle is set: up is 0, left 90, right -90.
        /// </summary>
        protected virtual void CallEffect(Vector2 pos, Vector2 fireVector)
        {
            var angle = Vector2.Angle(Vector2.up, fireVector);
            if (fireVector.x > 0)
                angle *= -1;
            EffectsManager.Instance.CreateEffect(effectType, pos, null, new Vector3(0, 0, _setAngle ? angle : 0));
        }
    }
}
