/*
 * Casts a straight fire beam away from the way the owner last turned. The beam stops at the first
 * obstacle, destructible object, enemy or wall. PrepareAttack highlights the beam's cells in red.
 * Attack recomputes the path, which also spawns a rotated fire-wave effect on each free cell, then
 * damages every character collider on the path. Force-finishable effects are kept so Clear can end
 * them early.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Sounds;
using UnityEngine;
using Random = UnityEngine.Random;

namespace LordAmbermaze.Attackers
{
    public class FireBeamAttacker : MonoBehaviour, IAttacker, IHaveOnDeathEvent, IClearable
    {
        [SerializeField] protected int _damageAmount = 1;
        [SerializeField] protected Group _attackGroup;
        [SerializeField] protected Vector3 rotation;

        /// <summary>
        /// Never assigned here, so it keeps the enum's default unless a subclass sets it before
        /// Awake calls SetDamage.
        /// </summary>
        protected DamageType _damageType;

        protected SlotType[] beamObstacles = new[]
            {
                SlotType.Obstacle, SlotType.DestructibleObject, SlotType.Enemy, SlotType.Wall
            };

        private Transform _moveTransform;
        protected BeamEffect BeamEffect;
        protected ISound _sound;
        private IDestructible destructible;
        private System.Action _onAttackMoment;
        protected IBattleManager _battleManager;
        private protected DamageDetails _damageDetails;
        private IEnumerable<Vector2> _attackCells;
        private AnimationManager _animManager;
        /// <summary>
        /// The beam stretches at most 20 steps past the owner's own cell.
        /// </summary>
        protected int _maxDistance = 20;


        void Awake()
        {
            SetDamage();
        }

        private void RegisterEffect(IEffect effect)
        {
            if (effect is IForceFinishEffect finishEffect)
            {
                _effects.Add(finishEffect);
            }
        }

        public void Clear()
        {
            foreach (IForceFinishEffect effect in _effects)
            {
                effect.ForceFinish();
            }
        }

        protected virtual void SetDamage()
        {
            _damageDetails = new DamageDetails(_damageAmount, _attackGroup, _damageType);
        }

        public void Attack(System.Action onAttackMoment = null)
        {
            IEnumerable<IBattleCollider> attackedColliders = GetAttackedColliders();
            DoDamage(attackedColliders);
        }

        /// <summary>
        /// The owner's own cell is always included. Each stepped cell is added before the obstacle
        /// test, so the blocking cell is hit too but gets no fire effect. Vector2.Angle is unsigned
        /// (0 to 180), and it is negated for rightward directions to give a signed z rotation. For
        /// example, (1,0) gives -90, (-1,0) gives 90 and (0,-1) gives 180.
        /// </summary>
        protected virtual IEnumerable<Vector2> CalcAttackCells(Vector2 direction)
        {
            List<Vector2> result = new List<Vector2>();
            Vector2 pos = transform.position;
            result.Add(pos);
            float angle = Vector2.Angle(Vector2.up, direction);
            if (direction.x > 0)
            {
                angle *= -1;
            }
            
            for (int i = 0; i < _maxDistance; i++)
            {
                pos += direction;

                TileData data = _battleManager.BattleGround.GetTileData(pos);
                result.Add(pos);
                // Also stops when the slot type for the next move into this cell is an obstacle,
                // not just when the tile data is.
                SlotType nextCellSlotType = _battleManager.BattleGround.CheckNextMovePos(pos);
                if (beamObstacles.Contains(data.slotType) || beamObstacles.Contains(nextCellSlotType))
                {
                    break;
                }

                RegisterEffect(Singleton<EffectsManager>.Instance.CreateEffect(EffectType.fire_wave, pos,
                    null, new Vector3(0, 0, angle)));
            }


            return result;
        }

        private ICollection<Vector2> _highlighCells = new List<Vector2>();
        private List<IForceFinishEffect> _effects = new List<IForceFinishEffect>();

        /// <summary>
        /// Unlike CalcAttackCells, this skips the owner's cell, excludes the blocking cell and
        /// checks only the tile's slot type. With a wall three steps ahead, the attack covers the
        /// origin and steps 1 to 3, while only steps 1 and 2 are highlighted.
        /// </summary>
        protected void CalcHighlightCells(Vector2 direction)
        {
            _highlighCells.Clear();
            Vector2 pos = transform.position;
            for (int i = 0; i < _maxDistance; i++)
            {
                pos += direction;

                TileData data = _battleManager.BattleGround.GetTileData(pos);
                if (beamObstacles.Contains(data.slotType))
                {
                    break;
                }


                _highlighCells.Add(pos);
            }
        }

        internal void PrepareAttack()
        {
            SetHighlight(true);
        }

        Vector2 GetAttackDirection()
        {
            // The beam points opposite to the animation's last rotate direction.
            return -_animManager.LastRotateDirection;
        }

        void SetHighlight(bool active)
        {
            if (active)
            {
                CalcHighlightCells(GetAttackDirection());
                SingletonOne<CellHighlightManager>.Instance
                    .PermanentBlinkCells(GetInstanceID(), _highlighCells, CellHighlightType.Red);
            }
            else
            {
                SingletonOne<CellHighlightManager>.Instance.RemoveHighlightCells(GetInstanceID());
            }
        }

        void OnDisable()
        {
            SetHighlight(false);
        }

        public void OnDeathEvent()
        {
            SetHighlight(false);
        }

        /// <summary>
        /// Calling this spawns fire effects as a side effect of CalcAttackCells, so every call
        /// produces a fresh set. The HashSet keeps one entry per collider.
        /// </summary>
        protected IEnumerable<IBattleCollider> GetAttackedColliders()
        {
            HashSet<IBattleCollider> colliders = new HashSet<IBattleCollider>();
            _attackCells = CalcAttackCells(GetAttackDirection());
            foreach (Vector2 attackCell in _attackCells)
            {
                IBattleCollider collider = _battleManager.BattleGround.GetTileCharCollider(attackCell);
                if (collider != null)
                {
                    colliders.Add(collider);
                }
            }

            return colliders;
        }

        protected void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
        {
            foreach (var battleCollider in attackedColliders)
            {
                if (battleCollider != null)
                {
                    battleCollider.Hit(_damageDetails);
                }

                // An explosion is added only for a collider within 0.1 units of the player's next
                // position.
                if (Vector2.Distance(battleCollider.BattleTransform.position,
                        _battleManager.BattleGround.PlayerNextPos) < 0.1f)
                {
                    Singleton<EffectsManager>.Instance.CreateEffect(EffectType.explosion,
                        battleCollider.BattleTransform.position);
                }
            }
        }

        protected void DoDamage(IEnumerable<IExplosive> explosives)
        {
            foreach (var battleCollider in explosives)
            {
                battleCollider?.Hit(_damageDetails);
            }
        }

        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            BeamEffect = GetComponent<BeamEffect>();
            _sound = GetComponent<ISound>();
            destructible = moveTransform.GetComponent<IDestructible>();
            _battleManager = battleManager;
            _animManager = moveTransform.GetComponentInChildren<AnimationManager>();
            _moveTransform = moveTransform;
        }

        public void Attack(IBattleCollider charCollider)
        {
        }

        /// <summary>
        /// attackDirection is ignored, since the facing comes from the animation manager. The path
        /// and its effects are computed before the highlight is removed, damage follows, and the
        /// callback runs last.
        /// </summary>
        public virtual void Attack(Vector2 attackDirection, System.Action onAttackMoment = null)
        {
            IEnumerable<IBattleCollider> attackedColliders = GetAttackedColliders();
            SetHighlight(false);
            DoDamage(attackedColliders);

            onAttackMoment?.Invoke();
        }
    }
}
