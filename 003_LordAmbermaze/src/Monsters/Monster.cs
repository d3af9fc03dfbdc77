using System;
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Damage;
using LordAmbermaze.DamageHandler.Logic;
using LordAmbermaze.InteractableSlots;
using LordAmbermaze.KillStreaks;
using LordAmbermaze.Player.State;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    /// <summary>
    /// A unit of the room that the battle manager moves each turn. It puts together its behaviour
    /// (what to do), its character engine (doing it), its tile checker (the unit's rules from
    /// InteractableSlots) and its battle collider, health and damage handler (being hit).
    /// </summary>
    public class Monster : MonoBehaviour, IMonster, IDamageable, IHaveDamageEvent, ICheckKill, IHaveAnim, IDestructible
    {
        [SerializeField] private bool _boss = false;
        [SerializeField] private bool _needBeKilled = true;
        [SerializeField] private bool _provideElectricity = true;
        [SerializeField] private Group _group = Group.Enemy;

        /// <summary>
        /// The engine of this monster; set by Init.
        /// </summary>
        [NonSerialized] public CharacterEngine _characterEngine;

        private IBattleManager _battleManager;
        private IBehaviour _behaviour;
        private TileChecker _tileChecker;
        private IBattleCollider _collider;
        private IDamageHandler _damageHandler;
        private IHealth _health;
        private IAnimManager _animManager;
        private CharacterDebuffManager _debuffManager;
        private Damageable _damageable;
        private Monster_UUID _uuid;
        private bool _dyingFromHit;

        protected virtual AInteractableSlots InteractableSlots { get; } = new MonsterInteractableSlots();

        public Action<DamageDetails> OnHit { get; set; }

        public bool IsDead { get; private set; }
        public bool Boss => _boss;
        public bool Killed => IsDead;
        public bool ProvideElectricity => _provideElectricity;
        public Vector2 CurPos => transform.position;

        /// <summary>
        /// Its health is gone, though its death may not have been played yet.
        /// </summary>
        public bool WillBeKilled => IsDead || _health != null && _health.CurrentHealth < 0.01f;
        public bool ShouldBeKilled => WillBeKilled;

        /// <summary>
        /// Whether the room counts as cleared only once this monster is dead; a unit with no
        /// health cannot be killed and never counts.
        /// </summary>
        public bool NeedBeKilled => _needBeKilled && IsMonster() && _health != null;

        public bool IsObject() => InteractableSlots.SlotType != SlotType.Enemy;
        public bool IsMonster() => !IsObject();

        public bool used_id() => _uuid != null && _uuid.used_id();

        private void OnEnable()
        {
            EventManager.StartListening(EventList.KillAll, OnKillAll);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.KillAll, OnKillAll);
        }

        /// <summary>
        /// Sets the monster up for the room. A monster already killed on an earlier visit is
        /// switched off and not registered (false).
        /// </summary>
        public virtual bool Init(IBattleManager battleManager)
        {
            _uuid = GetComponent<Monster_UUID>();
            if (_uuid != null && _uuid.WasKilled())
            {
                gameObject.SetActive(false);
                return false;
            }

            _battleManager = battleManager;
            _behaviour = GetComponent<IBehaviour>() ?? GetComponentInChildren<IBehaviour>();
            _collider = GetComponentInChildren<IBattleCollider>();
            _damageHandler = GetComponentInChildren<IDamageHandler>();
            _health = GetComponentInChildren<IHealth>();
            _animManager = GetComponentInChildren<IAnimManager>();
            _debuffManager = GetComponentInChildren<CharacterDebuffManager>();

            _characterEngine = GetComponent<CharacterEngine>() ?? gameObject.AddComponent<CharacterEngine>();
            _tileChecker = GetComponent<TileChecker>() ?? gameObject.AddComponent<TileChecker>();
            _tileChecker.Init(battleManager.BattleGround, transform, InteractableSlots, _characterEngine);

            _damageHandler?.Init(transform);
            _health?.Init(transform);
            _damageable = new Damageable(_health, _damageHandler, damage => OnHit?.Invoke(damage), OnKilledByHit, OnDeath);

            foreach (var attacker in GetComponentsInChildren<IAttacker>())
            {
                attacker.Init(battleManager, transform);
            }
            foreach (var deathEvent in GetComponentsInChildren<IHaveOnDeathDamageEvent>())
            {
                deathEvent.Init(transform);
            }
            foreach (var deathEvent in GetComponentsInChildren<IHaveOnDeathDamageEventHandler>())
            {
                deathEvent.Init(transform);
            }

            _characterEngine.Init(this, battleManager, _behaviour, _tileChecker, InteractableSlots.SlotType, _collider);
            _collider?.Init(this, _characterEngine, _group);
            _behaviour?.Init(transform, _characterEngine, _tileChecker);
            return true;
        }

        #region Turn

        public void RefreshMoveSteps()
        {
            _behaviour?.RefreshMoveSteps();
            _characterEngine.NewTurn();
        }

        /// <summary>
        /// A stunned monster spends its turn waiting.
        /// </summary>
        public void MakeMove()
        {
            if (IsDead || _behaviour == null)
            {
                return;
            }

            if (_debuffManager != null && _debuffManager.Have(CharacterDebuffType.Stun))
            {
                _characterEngine.Wait();
                return;
            }

            _behaviour.MakeMove();
        }

        public void AllMovementsStarted()
        {
            if (!IsDead)
            {
                _characterEngine.OnAllMovementsStarted();
            }
        }

        public List<TileData> GetUpdatedTilesData()
        {
            if (IsDead || _characterEngine == null)
            {
                return new List<TileData>();
            }
            return _characterEngine.TilesData.ToList();
        }

        public void Unregister()
        {
            _battleManager?.Unregister(this);
        }

        #endregion

        #region Damage

        public void GetHit(DamageDetails damage)
        {
            if (IsDead || _damageable == null)
            {
                return;
            }
            _damageable.GetHit(damage);
        }

        public bool HitWillkill(DamageDetails damage)
        {
            return !IsDead && _health != null && _health.CurrentHealth - damage.Amount < 0.01f;
        }

        public void AddDebuff(DebuffDetails debuffDetails)
        {
            _collider?.AddDebuff(debuffDetails);
        }

        IAnimManager IHaveAnim.GetAnimManager() => _animManager;

        /// <summary>
        /// The monster dies now: it leaves the tile map and the battle, its kill is counted and
        /// saved, and the death events of its parts run (handler is passed to the death handlers).
        /// Unless a hit killed it, its death is played as well.
        /// </summary>
        public void Death(bool handler)
        {
            if (IsDead)
            {
                return;
            }

            IsDead = true;
            _characterEngine?.CustomDestroy();
            Unregister();
            ClaimStatReward();

            var deathEvents = new HashSet<object>();
            foreach (var deathEvent in GetComponentsInChildren<IHaveOnDeathEvent>())
            {
                if (deathEvents.Add(deathEvent)) deathEvent.OnDeathEvent();
            }
            foreach (var deathEvent in GetComponentsInChildren<IHaveOnDeathDamageEvent>())
            {
                if (deathEvents.Add(deathEvent)) deathEvent.OnDeathEvent();
            }
            foreach (var deathEvent in GetComponentsInChildren<IHaveOnDeathDamageEventHandler>())
            {
                deathEvent.OnDeathEvent(handler);
            }

            OnDeathAction();
            _uuid?.SaveKill();

            if (!_dyingFromHit)
            {
                PlayDeath();
            }
        }

        /// <summary>
        /// The death has been played: the monster is hidden.
        /// </summary>
        public void OnDeath()
        {
            if (this != null)
            {
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Takes the monster off the battle without a death, e.g. a projectile that left the room;
        /// a projectile from a pool goes back to it.
        /// </summary>
        public void MakeDestroy()
        {
            _characterEngine?.CustomDestroy();
            Unregister();
            GetComponent<PooledProjectile>()?.OnFinish();
        }

        /// <summary>
        /// Kill counters of the level and the kill streak.
        /// </summary>
        protected virtual void ClaimStatReward()
        {
            new BaseReward(CommonCounters.LevelKills, 1).Claim();
            new BaseReward(CommonCounters.LevelBerserkerKills, 1).Claim();
            StatsManager.MonsterKilled(this);
        }

        /// <summary>
        /// What a monster's death gives the hero: the kill vampirism artifact heals it.
        /// </summary>
        protected virtual void OnDeathAction()
        {
            var effects = GameMaster.PlayerSystem.ActiveEffectsManager;
            if (!effects.HaveEffect(ActiveEffectType.KillVampirism))
            {
                return;
            }

            int heal = Mathf.RoundToInt(effects.UseEffect(ActiveEffectType.KillVampirism));
            if (heal > 0)
            {
                GameMaster.MainCharacter?.Heal(heal);
            }
        }

        private void OnKilledByHit()
        {
            _dyingFromHit = true;
            Death(true);
        }

        private void PlayDeath()
        {
            _health?.Hide();
            if (_damageHandler != null)
            {
                _damageHandler.Death(OnDeath);
            }
            else
            {
                OnDeath();
            }
        }

        /// <summary>
        /// A boss's death takes every other monster with it.
        /// </summary>
        private void OnKillAll()
        {
            if (!_boss && !IsDead && _battleManager != null)
            {
                Death(true);
            }
        }

        #endregion
    }
}
