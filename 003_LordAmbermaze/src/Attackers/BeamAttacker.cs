/*
 * A stationary laser shoots along a serialized direction from its position plus offset. It spawns
 * beam effects on each checked cell and damages characters on the cells where the beam meets a
 * configured obstacle. Between turns it can show the coming beam as red blinking cells:
 * PrepareAttack sets a flag, the next TurnFinished event shows the highlight, and push callbacks
 * shift it. Attacking, death, disabling or ClearCells remove the highlight. Init must run before
 * any attack or highlight because both read the battle manager, and effects that support forced
 * finishing are kept so that Clear can end them early.
 */
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Sounds;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class BeamAttacker : MonoBehaviour, IAttacker, IHaveOnDeathEvent, IPrepareAttackPushable, IClearable
    {
        [SerializeField] protected int _damageAmount = 1;
        [SerializeField] protected Core.Group _attackGroup;
        [SerializeField] protected EffectType pointEffect = EffectType.laser_point;
        [SerializeField] protected EffectType laserEffect = EffectType.laser;
        [SerializeField] protected EffectType halfLaserEffect = EffectType.half_laser;
        /// <summary>
        /// Slot types that stop or are hit by the beam, checked against both a cell's current slot
        /// and its next-move slot.
        /// </summary>
        [SerializeField] protected SlotType[] beamObstacles;
        /// <summary>
        /// The beam direction actually used; the direction passed to Attack is ignored.
        /// </summary>
        [SerializeField] private Vector2 direction;
        [SerializeField] protected Vector3 rotation;
        [SerializeField] protected bool onlyEffects = false;
        /// <summary>
        /// When false the beam passes through blocking cells and keeps going, collecting each of
        /// them up to _maxDistance steps.
        /// </summary>
        [SerializeField] protected bool couldBreak = true; 
        [SerializeField] protected Vector2 offset = Vector2.zero;
        [SerializeField] protected EffectType playerHitEffect = EffectType.none;
        
        

        private Transform _moveTransform;
        protected BeamEffect BeamEffect;
        protected ISound _sound;
        IDestructible destructible;
        System.Action _onAttackMoment;
        protected IBattleManager _battleManager;
        /// <summary>
        /// Number of cells the beam checks past its start.
        /// </summary>
        protected int _maxDistance = 20;
        protected DamageType _damageType = DamageType.Laser;

        private ICollection<Vector2> _highlighCells = new List<Vector2>();
        private protected DamageDetails _damageDetails;
        private IEnumerable<Vector2> _attackCells;
        private List<IForceFinishEffect> _effects = new List<IForceFinishEffect>();
        /// <summary>
        /// Set by PrepareAttack and consumed by the next TurnFinished event.
        /// </summary>
        private bool prepare = false;

	    /// <summary>
	    /// False starts the beam with a rotated full laser effect; true starts it with a point
	    /// effect.
	    /// </summary>
	    protected virtual bool initPoint { get { return false; } }

	    private void Awake()
        {
            SetDamage();
        }

	    void OnEnable()
	    {
			// Paired with StopListening in OnDisable so a disabled beam does not react to turns.
			WELSANIA.Core.EventManager.StartListening(EventList.TurnFinished, OnTurnFinish);
		}

	    void OnTurnFinish()
	    {
			if (prepare)
			{
				if(!onlyEffects)
					SetHighlight(true, Vector2.zero);
				prepare = false;
			}
		}

	    /// <summary>
	    /// Built in Awake from serialized fields; subclasses may override it to change the damage.
	    /// </summary>
	    protected virtual void SetDamage()
	    {
		    _damageDetails = new DamageDetails(_damageAmount, _attackGroup, _damageType, null, null,
			    null, false);
	    }

	    /// <summary>
	    /// Damages the beam's cells without clearing the highlight or invoking a callback, unlike
	    /// the directional Attack.
	    /// </summary>
	    public void Attack(System.Action onAttackMoment = null)
        {
            var attackedColliders = GetAttackedColliders();
            DoDamage(attackedColliders);
        }

        protected virtual Material GetMaterial()
        {
            return null;
        }

        private void RegisterEffect(IEffect effect)
        {
            if (effect is IForceFinishEffect ffe)
            {
                _effects.Add(ffe);
            }
        }

        public void Clear()
        {
            foreach (var effect in _effects)
            {
                effect.ForceFinish();
            }
        }

        /// <summary>
        /// Only blocking cells are returned. A cell counts as blocking when its slot or next-move
        /// slot is in beamObstacles and its moveConnector differs from the start tile's; it then
        /// gets a point and half-laser effect and is added to the result. Any other cell, including
        /// a blocking one on the same connector, just gets a full laser effect. With couldBreak the
        /// first blocking cell ends the beam; otherwise the scan continues past it.
        /// </summary>
        protected virtual IEnumerable<Vector2> CalcAttackCells(Vector2 direction)
        {
            List<Vector2> attackCells = new List<Vector2>();
            Vector2 destination = (Vector2)transform.position + offset;
            
            var curTileData = _battleManager.BattleGround.GetTileData(destination);
            var mat = GetMaterial();
            if (initPoint)
            {
                RegisterEffect(EffectsManager.Instance.CreateEffect(pointEffect, destination, mat));
            }
            else
            {
                RegisterEffect(EffectsManager.Instance.CreateEffect(laserEffect, destination, mat, rotation));
            }
            
            for (int i = 0; i < _maxDistance; i++)
            {
                destination += direction;
                TileData tileData = _battleManager.BattleGround.GetTileData(destination);
                SlotType nextMoveSlotType = _battleManager.BattleGround.CheckNextMovePos(destination);
                if (beamObstacles.Contains(tileData.slotType) || beamObstacles.Contains(nextMoveSlotType))
                {
                    if (tileData.moveConnector != curTileData.moveConnector)
                    {
                        attackCells.Add(destination);
                        RegisterEffect(EffectsManager.Instance.CreateEffect(pointEffect, destination, mat));
                        RegisterEffect(EffectsManager.Instance.CreateEffect(halfLaserEffect, destination, mat,
                            rotation));
                        if (couldBreak)
                        {
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }

                RegisterEffect(EffectsManager.Instance.CreateEffect(laserEffect, destination, mat, rotation));
            }

            return attackCells;
        }

        /// <summary>
        /// Mirrors the attack scan from a start shifted by delta, but collects the cells the beam
        /// passes through. It stops before a blocking cell, which is not highlighted, and the
        /// connector comparison still uses the unshifted start tile.
        /// </summary>
        protected void CalcHighlightCells(Vector2 direction, Vector2 delta)
        {
            _highlighCells.Clear();
            Vector2 destination = (Vector2) transform.position + offset + delta;
            var curTileData = _battleManager.BattleGround.GetTileData((Vector2) transform.position + offset);
            for (int i = 0; i < _maxDistance; i++)
            {
                destination += direction;
                TileData tileData = _battleManager.BattleGround.GetTileData(destination);
                SlotType nextMoveSlotType = _battleManager.BattleGround.CheckNextMovePos(destination);
                if (beamObstacles.Contains(tileData.slotType) || beamObstacles.Contains(nextMoveSlotType))
                {
                    if (tileData.moveConnector != curTileData.moveConnector)
                    {
                        if (couldBreak)
                        {
                            break;
                        }
                        else
                        {
                            continue;
                        }
                    }
                }

                _highlighCells.Add(destination);
            }
        }

        internal void PrepareAttack()
        {
	        prepare = true;
        }

        public void ClearCells()
        {
            SetHighlight(false, Vector2.zero);
        }

        /// <summary>
        /// Any existing highlight for this instance is removed first, so repeated calls replace the
        /// blinking cells instead of stacking them.
        /// </summary>
        public void SetHighlight(bool active, Vector2 delta)
        {
            WELSANIA.Core.SingletonOne<CellHighlightManager>.Instance.RemovePermanentBlinkCells(GetInstanceID());
            if (active)
            {
                CalcHighlightCells(direction,delta);
                WELSANIA.Core.SingletonOne<CellHighlightManager>.Instance.PermanentBlinkCells(GetInstanceID(),
                    _highlighCells, CellHighlightType.Red);
            }
        }

        void OnDisable()
        {
            SetHighlight(false, Vector2.zero);
			WELSANIA.Core.EventManager.StopListening(EventList.TurnFinished, OnTurnFinish);
		}

        public void OnDeathEvent()
        {
	        SetHighlight(false, Vector2.zero);
        }

        protected IEnumerable<IBattleCollider> GetAttackedColliders()
        {
            // A set, so a collider found on several beam cells is hit once.
            HashSet<IBattleCollider> attackedColliders = new HashSet<IBattleCollider>();
            _attackCells = CalcAttackCells(direction);
            foreach (var cell in _attackCells)
            {
                var charCollider = _battleManager.BattleGround.GetTileCharCollider(cell);
                // A player-hit effect is spawned where a beam cell lies within 0.1 units of the
                // player's next position, even if no collider is there.
                if (Vector2.Distance(cell, _battleManager.BattleGround.PlayerNextPos) < 0.1f)
                {
                    EffectsManager.Instance.CreateEffect(playerHitEffect, cell);
                }
                if (charCollider != null)
                {
                    attackedColliders.Add(charCollider);
                }
            }

            return attackedColliders;
        }

        protected void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
        {
            foreach (var attackedCollider in attackedColliders)
            {
                attackedCollider?.Hit(_damageDetails);
            }
        }
	    protected void DoDamage(IEnumerable<IExplosive> explosives)
	    {
		    foreach (var attackedCollider in explosives)
		    {
			    attackedCollider?.Hit(_damageDetails);
		    }
	    }

	    public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            BeamEffect = GetComponent<BeamEffect>();
            _sound = GetComponent<ISound>();
            destructible = moveTransform.GetComponent<IDestructible>();
            _battleManager = battleManager;
            _moveTransform = moveTransform;
        }

        public void Attack(IBattleCollider charCollider)
        {
        }


        /// <summary>
        /// With onlyEffects the beam effects still spawn through GetAttackedColliders, but no
        /// damage, highlight change or callback follows.
        /// </summary>
        public virtual void Attack(Vector2 attackDirection, System.Action onAttackMoment = null)
        {
            var attackedColliders = GetAttackedColliders();
            if (onlyEffects)
            {
                return;
            }

            // The warning highlight is removed before damage so it does not outlive the shot.
            SetHighlight(false, Vector2.zero);
            DoDamage(attackedColliders);
            onAttackMoment?.Invoke();
        }

        /// <summary>
        /// A push previews the beam from the pushed position; an unpush restores the original
        /// preview.
        /// </summary>
        public void OnWillPush(Vector2 pushVector)
        {
            SetHighlight(true, pushVector);
        }

        public void OnWillUnpush()
        {
            SetHighlight(true, Vector2.zero);
        }

        public void OnPush()
        {
        }
    }
}
