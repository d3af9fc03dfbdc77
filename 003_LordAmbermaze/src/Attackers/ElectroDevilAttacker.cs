/*
 * Drops damage on the single cell where the player was headed when the attack was prepared. Init
 * caches the battle manager and sibling components, and it has to run before PrepareAttack or
 * Attack because both read _battleManager. PrepareAttack records the player's next position and
 * blinks that cell. The directional Attack later hits whatever collider stands on that remembered
 * cell, clears the blink and spawns a lightning effect there. Disabling the component or its death
 * event also clears the blink.
 */
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.Sounds;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class ElectroDevilAttacker : MonoBehaviour, IAttacker, IHaveOnDeathEvent, IPrepareAttack
    {
        [SerializeField] protected int _damageAmount = 1;
        [SerializeField] protected Group _attackGroup;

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
        /// Read only by SetDamage, so every hit from this class is electric unless a subclass
        /// overrides SetDamage.
        /// </summary>
        protected DamageType _damageType = DamageType.Electricity;

        void Awake()
        {
            SetDamage();
        }

        /// <summary>
        /// Runs once from Awake, so later changes to _damageAmount or _attackGroup do not reach
        /// _damageDetails unless this is called again.
        /// </summary>
        protected virtual void SetDamage()
        {
            _damageDetails = new DamageDetails(_damageAmount, _attackGroup, _damageType);
        }

        /// <summary>
        /// Hits the remembered cell only: it leaves the blink on, spawns no effect and ignores
        /// onAttackMoment.
        /// </summary>
        public void Attack(System.Action onAttackMoment = null)
        {
            IEnumerable<IBattleCollider> attackedColliders = GetAttackedColliders();

            DoDamage(attackedColliders);
        }

        public void PrepareAttack()
        {
            // This is a snapshot, so a player who moves off this cell before Attack runs is not
            // hit.
            lastPlayerPos = _battleManager.BattleGround.PlayerNextPos;
            SetHighlight(true);
        }

        private ICollection<Vector2> _highlighCells = new List<Vector2>();
        private Vector2 lastPlayerPos;

        /// <summary>
        /// The blink is keyed by this component's instance id, so removing it clears only this
        /// attacker's cells.
        /// </summary>
        void SetHighlight(bool active)
        {
            if (active)
            {
                SingletonOne<CellHighlightManager>.Instance.PermanentBlinkTargets(GetInstanceID(), new Vector2[] {lastPlayerPos});
            }
            else
            {
                SingletonOne<CellHighlightManager>.Instance.RemoveHighlightTargets(GetInstanceID());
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

        protected IEnumerable<IBattleCollider> GetAttackedColliders()
        {
            HashSet<IBattleCollider> colliders = new HashSet<IBattleCollider>();

            // Until PrepareAttack has run, lastPlayerPos is Vector2.zero and the check lands on
            // cell (0,0).
            Vector2 checked_player_pos = lastPlayerPos;

            // The set therefore holds at most one collider, or none when the cell is empty.
            IBattleCollider player_col = _battleManager.BattleGround.GetTileCharCollider(checked_player_pos);
            if (player_col != null)
            {
                colliders.Add(player_col);
            }


            return colliders;
        }

        protected void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
        {
            foreach (var battleCollider in attackedColliders)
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
        /// attackDirection is ignored, and the target is always lastPlayerPos. Colliders are
        /// gathered before the blink is removed, then hit. The lightning effect is placed on the
        /// target cell even when no collider stood there, and the callback runs last.
        /// </summary>
        public virtual void Attack(Vector2 attackDirection, System.Action onAttackMoment = null)
        {
            IEnumerable<IBattleCollider> attackedColliders = GetAttackedColliders();
            SetHighlight(false);
            DoDamage(attackedColliders);

            
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.lighting, lastPlayerPos);

            onAttackMoment?.Invoke();
        }
    }
}
