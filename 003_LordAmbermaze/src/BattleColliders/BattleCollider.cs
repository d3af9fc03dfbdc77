/*
 * Decides whether a hit on a battle unit reaches its damageable. Init wires the unit's damageable,
 * move connector and group, and finds or adds the vulnerability, protection, resistance, debuff
 * and damage-handler components around it. Hit first relays the damage to linked colliders. It
 * then applies the vulnerability, protection, friendly-fire and target-group filters, lets
 * resistances absorb or reshape the damage, and lets active debuffs adjust it. Only then does it
 * pass the damage on. Init must run before Hit, IsInvincible or HitWilDoDamage, since they all use
 * the resistance manager it sets up.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Monsters;
using LordAmbermaze.Damage;
using LordAmbermaze.Vulnerability;
using System.Linq;
using UnityEngine;
using LordAmbermaze.Animations;

namespace LordAmbermaze.BattleColliders
{
    public class BattleCollider : MonoBehaviour, IBattleCollider, IHaveOnDeathEvent, IHaveAnim
    {
        /// <summary>
        /// Checked only by Hit, and separate from IsInvincible, which asks the resistance manager
        /// instead.
        /// </summary>
        public bool invincible = false;
        [SerializeField]
        private bool _flying = false;
        private bool _ignoreCritDamage = false;
        [SerializeField]
        private bool _obstacleIgnoreResistanceEffects = false;
        [SerializeField]
        private BattleCollider[] _connectedBattleColliders;
        bool _isObject = false;
        bool _isMonster = false;
        IMoveConnector _battleUnitConnector;
        IDamageable _damageable;
        IPushable _pushable;
        IVulnerable _vulnerability;
        IProtection _protection;
        ResistanceManager _resistanceManager;
        CharacterDebuffManager _characterDebuffManager;
        IDamageHandler _damageHandler;
        Core.Group _group;

        /// <summary>
        /// True while any resistance of type TurnsFullResistance is held, which includes
        /// OnceFullResistance since it reports the same type.
        /// </summary>
        public bool IsInvincible() => _resistanceManager.Have(ShieldType.TurnsFullResistance);

        public Transform BattleTransform => transform;

		public void AddDebuff(DebuffDetails debuffDetails)
		{
            if (_characterDebuffManager != null)
            {
                _characterDebuffManager.Add(debuffDetails);
            }
		}

		public void Init(IDamageable damageable, IMoveConnector battleUnitConnector, Core.Group group)
        {
            _damageable = damageable;
            // A DestructibleObject counts as an object even if it also implements IMonster, and
            // anything that is not an IMonster is an object too.
            _isObject = !(damageable is Battle.IMonster) || damageable is DestructibleObject;
            if (damageable is Battle.IMonster monster)
            {
                // Bosses get _ignoreCritDamage, which later clears IgnoreShield on every damage
                // they take.
                _ignoreCritDamage = monster.Boss;
                _isMonster = monster.IsMonster();
            }
            _battleUnitConnector = battleUnitConnector;
            _group = group;
            _vulnerability = GetComponent<IVulnerable>();
            _protection = GetComponent<IProtection>();
            _pushable = GetComponentInParent<IPushable>();
            // Reuses a ResistanceManager already on this object or adds one, so the collider has
            // one after Init.
            _resistanceManager = gameObject.GetComponent<ResistanceManager>() ?? gameObject.AddComponent<ResistanceManager>();
            _resistanceManager.Init(_obstacleIgnoreResistanceEffects);
            // The debuff manager and damage handler are looked up under the parent, so the
            // collider is expected to sit beside them in one unit; a collider with no parent
            // throws here.
            _characterDebuffManager = transform.parent.GetComponentInChildren<CharacterDebuffManager>();
            _damageHandler = transform.parent.GetComponentInChildren<IDamageHandler>();
        }

        public IMoveConnector GetMoveable() => _battleUnitConnector;

        public void Push(Vector2Int pushDirection, System.Action callback = null, bool noPushDelay = false)
        {
            _pushable?.Push(pushDirection, callback, noPushDelay);
        }

        public void PrepareHit()
        {
            if (_damageable is IDamagePrepare i) i.PrepareTakeHit();
        }

        public void Hit(DamageDetails damageDetails) => Hit(damageDetails, false);
        public void Hit(DamageDetails damageDetails, bool connectedDamage = false)
        {
            if (invincible) return;
            if (!connectedDamage)
            {
                // The relay happens before this collider's own checks, so linked colliders are hit
                // even when this one is immune, protected or on the attacker's side.
                foreach (var connectedBattleCollider in _connectedBattleColliders)
                {
                    connectedBattleCollider.Hit(damageDetails, true);
                }
            }
            if (!IsVulnerable(damageDetails)) return;
            if (IsProtected(damageDetails)) return;
            if (IsFriendlyFire(damageDetails)) return;
            if (IsNotTarget(damageDetails)) return;
            // Resistances run before debuffs, so a fully absorbed hit never triggers debuff
            // reactions; the unit shows the block instead of the hit.
            if (_resistanceManager.OnGetHit(ref damageDetails))
            {
                _damageHandler?.Block();
                return;
            }
            _characterDebuffManager?.OnGetHit(ref damageDetails);
            // For bosses a hit never ignores shields, whatever the attacker set.
            if (_ignoreCritDamage)
            {
                damageDetails.IgnoreShield = false;
            }
            _damageable.GetHit(damageDetails);
        }
        /// <summary>
        /// Same checks as Hit without invincible or debuffs; a once-only resistance is not used up
        /// by this query.
        /// </summary>
        public bool HitWilDoDamage(DamageDetails damageDetails)
        {
            if (!IsVulnerable(damageDetails)) return false;
            if (IsProtected(damageDetails)) return false;
            if (IsFriendlyFire(damageDetails)) return false;
            if (IsNotTarget(damageDetails)) return false;
            if (_resistanceManager.WouldAbsorb(damageDetails)) return false;
            return true;
        }
        public bool IsObject() => _isObject;
        public bool IsMonster() => _isMonster;

        public bool IsCritDamageIgnored() => _ignoreCritDamage;

        private bool IsNotTarget(DamageDetails damageDetails)
        {
            // An empty TargetGroups list means the hit may land on any group.
            if (damageDetails.TargetGroups.Length == 0) return false;
            return !damageDetails.TargetGroups.Contains(_group);
        }

        private bool IsVulnerable(DamageDetails damageDetails)
        {
            // Without an IVulnerable component the unit is vulnerable to everything.
            if(_vulnerability == null) return true;
            return _vulnerability.IsVulnerable(damageDetails);
        }
        private bool IsProtected(DamageDetails damageDetails)
        {
            if(_protection == null) return false;
            return _protection.IsProtected(damageDetails);
        }

        private bool IsFriendlyFire(DamageDetails damageDetails)
        {
            // Damage whose Group equals this unit's own group is dropped, so an ally's attack does
            // not hurt a unit in the same group.
            return _group == damageDetails.Group;
        }

        public void OnDeathEvent()
        {
            gameObject.SetActive(false);
        }

		public IAnimManager GetAnimManager()
		{
			if (_damageable is IHaveAnim d)
			{
				return d.GetAnimManager();
			}
			return null;
		}

		public bool HitWillkill(DamageDetails damageDetails)
		{
			// False whenever the damageable cannot answer the question.
			return _damageable is ICheckKill c && c.HitWillkill(damageDetails);
		}
	}
}
