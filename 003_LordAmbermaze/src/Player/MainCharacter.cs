/*
 * Ties the hero to the room. Init fetches its child parts, adds a Mover and TileChecker when none
 * exist, initialises them and registers the hero with the battle ground. Steps and pushes both go
 * through StartMoving and FinishMoving. These set IsMoving, hold the CELL_MOVE_DONE block while
 * the tween runs and write the end position back to the tile map. Damage, healing and mana change
 * the static PlayerState; hp below 0.01 or a deadly floor leads to Death, which waits for the
 * damage handler before OnDeath.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Behaviour.Push;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.InteractableSlots;
using LordAmbermaze.Monsters;
using LordAmbermaze.ObjectEffects;
using LordAmbermaze.Player.State;
using LordAmbermaze.Stats;
using UnityEngine;

namespace LordAmbermaze.Player
{
    /// <summary>
    /// The hero as a unit of the room: its cell on the tile map, its steps and strikes, pushes it
    /// takes, its health (kept in PlayerState) and its death. PlayerBehaviour drives it.
    /// </summary>
    public class MainCharacter : MonoBehaviour, IBattlePlayer, IMoveConnector, IPushable, IDamageable, IHealable,
        IManaRestorable, IEffectInflunced, IHaveAnim
    {
        /// <summary>
        /// The child damage handler; it may be null, and every use checks for that.
        /// </summary>
        protected IDamageHandler _damageHandler;

        private IBattleManager _battleManager;
        private BattleGround _battleGround;
        private IBattleCollider _battleCollider;
        private IAnimManager _animManager;
        private IAttacker _attacker;
        private IMover _mover;
        private TileChecker _tileChecker;
        private IPushBehaviour _pushBehaviour;
        /// <summary>
        /// The slot rules the tile checker applies to the hero, built once per hero.
        /// </summary>
        private readonly AInteractableSlots _interactableSlots = new PlayerInteractableSlots();

        /// <summary>
        /// Only passed on to DeathHandler when the hero dies.
        /// </summary>
        protected virtual bool TutorPlayer { get; set; }

        IAnimManager IHaveAnim.GetAnimManager() => _animManager;

        public bool IsDead { get; protected set; }
        public bool IsMoving { get; private set; }
        public IBattleCollider BattleCollider => _battleCollider;
        public ITileChecker TileChecker => _tileChecker;

        /// <summary>
        /// The cell the hero stands on.
        /// </summary>
        public Vector2 CurrentPos => _battleGround != null ? _battleGround.PlayerCurPos : (Vector2)transform.position;

        public IBattleCollider Init(IBattleManager battleManager)
        {
            _battleManager = battleManager;
            _battleGround = battleManager.BattleGround as BattleGround;
            // Init makes this hero the global one and records its start as the last position.
            GameMaster.MainCharacter = this;
            PlayerState.PlayerLastPos = transform.position;

            _battleCollider = GetComponentInChildren<IBattleCollider>();
            _damageHandler = GetComponentInChildren<IDamageHandler>();
            _animManager = GetComponentInChildren<IAnimManager>();
            _attacker = GetComponentInChildren<IAttacker>();
            // When no child IMover is found, a Mover is added to the hero's own object.
            _mover = GetComponentInChildren<IMover>() ?? gameObject.AddComponent<Mover>();
            _mover.Init(transform);
            _tileChecker = GetComponent<TileChecker>() ?? gameObject.AddComponent<TileChecker>();
            // The hero passes itself as self, so its own cell is left out of every check.
            _tileChecker.Init(battleManager.BattleGround, transform, _interactableSlots, this);

            _damageHandler?.Init(transform);
            foreach (var attackArea in GetComponentsInChildren<IPlayerAttackArea>())
            {
                attackArea.Init(battleManager, transform);
            }
            foreach (var attacker in GetComponentsInChildren<IAttacker>())
            {
                attacker.Init(battleManager, transform);
            }
            GetComponentInChildren<IInteractionsManager>()?.Init(transform);
            _battleCollider?.Init(this, this, Group.Ally);
            // Registration comes after every part is ready. The returned collider may be null when
            // the hero has none.
            _battleGround?.RegisterPlayer(this, _battleCollider, transform.position);
            return _battleCollider;
        }

        #region Actions

        /// <summary>
        /// Puts the hero's cell on the tile map where the hero stands, after it was moved by other
        /// means than its own steps.
        /// </summary>
        public void SyncPosition()
        {
            // Skipped while moving: the transform is then between cells, and FinishMoving writes
            // the end cell.
            if (!IsMoving)
            {
                _battleGround?.SetPlayerPos(transform.position);
            }
        }

        /// <summary>
        /// One cell toward direction.
        /// </summary>
        public void Move(Vector2 direction, Action onMoveFinish = null)
        {
            // The target is taken from the tile-map cell, not the transform. Example: at (2,3)
            // pressing right gives target (3,3) and last position (2,3).
            Vector2 target = CurrentPos + direction;
            PlayerState.PlayerLastPos = CurrentPos;
            _battleGround?.SetPlayerNextPos(target);
            Turn(direction);
            _animManager?.Play(AnimTypes.move);

            StartMoving();
            // The tween heads for PlayerNextPos as the ground stored it, or for the raw target
            // when there is no ground.
            _mover.MoveTo(_battleGround != null ? _battleGround.PlayerNextPos : target, () =>
            {
                // FinishMoving runs before the caller's callback, so the tile map and the block
                // are settled by then.
                FinishMoving();
                onMoveFinish?.Invoke();
            });
        }

        /// <summary>
        /// Strikes what stands one cell toward direction.
        /// </summary>
        public void Attack(Vector2 direction)
        {
            Turn(direction);
            _attacker?.Attack(direction);
        }

        public void Turn(Vector2 direction)
        {
            _animManager?.Turn(direction);
        }

        public void Push(Vector2Int pushDirection, Action callback = null, bool noPushDelay = false)
        {
            // Early exits still invoke the callback, so the caller's chain goes on.
            if (IsDead || pushDirection == Vector2Int.zero || _battleGround == null)
            {
                callback?.Invoke();
                return;
            }

            // The push behaviour is built once, on the first push.
            _pushBehaviour ??= new PushBehaviour(transform, _battleGround, new PushMover(_battleManager, transform), _mover);
            PlayerState.PlayerLastPos = CurrentPos;
            StartMoving();
            Action done = () =>
            {
                FinishMoving();
                callback?.Invoke();
            };

            // OnPush receives a callback that turns an offset into the hero's next cell. When it
            // returns false, the hero slides straight by the push vector; for example, from (1,1)
            // pushed by (0,-1) it ends at (1,0).
            if (!_pushBehaviour.OnPush(pushDirection, pos => _battleGround.SetPlayerNextPos(CurrentPos + pos), done))
            {
                _battleGround.SetPlayerNextPos(CurrentPos + pushDirection);
                _mover.MoveTo(_battleGround.PlayerNextPos, done);
            }
        }

        #endregion

        #region Health

        public void GetHit(DamageDetails damage)
        {
            if (IsDead)
            {
                return;
            }

            // Over-hp (the temporary hearts) takes the hit first; the rest comes off the hp.
            float overHpDamage = Mathf.Min(PlayerState.OverHp, damage.Amount);
            PlayerState.AddOverHp(-overHpDamage);
            // Example: OverHp 1 and damage 3 leaves OverHp 0 and takes 2 off hp; damage 0.5 with
            // OverHp 1 only lowers OverHp to 0.5.
            PlayerState.CurrentHp -= damage.Amount - overHpDamage;
            Stat.PlayerDamaged();
            EventManager.TriggerEvent(EventList.PlayerDamaged);

            // The 0.01 threshold makes a tiny float leftover count as dead.
            if (PlayerState.CurrentHp < 0.01f)
            {
                Death();
            }
            else if (_damageHandler is IPlayerDamageHandler playerDamageHandler)
            {
                // The blue-heart hit plays whenever any over-hp was lost, even if hp dropped as
                // well.
                playerDamageHandler.GetHit(overHpDamage > 0 ? HpType.blue_heart : HpType.main);
            }
            else
            {
                _damageHandler?.GetHit();
            }
        }

        public void Heal(int amount)
        {
            // Zero or negative amounts are ignored, as in RestoreMana.
            if (IsDead || amount <= 0)
            {
                return;
            }

            PlayerState.CurrentHp += amount;
            _damageHandler?.Heal();
        }

        public bool IsDamaged() => !PlayerState.FullHp;

        public void RestoreMana(int amount)
        {
            if (IsDead || amount <= 0)
            {
                return;
            }

            PlayerState.CurrentMana += amount;
            _damageHandler?.RestoreMana();
        }

        public bool IsNotFullMana() => PlayerState.CurrentMana < PlayerState.MaxMana;

        /// <summary>
        /// Dies whatever its health.
        /// </summary>
        public void InstantDeath()
        {
            if (IsDead)
            {
                return;
            }

            // Hp is set to 0 first, so anything reading PlayerState during the death sees an empty
            // bar.
            PlayerState.CurrentHp = 0;
            Death();
        }

        /// <summary>
        /// What the floor does to the hero: water and pits are deadly.
        /// </summary>
        public virtual void OnEffect(CellEffect effect)
        {
            if (IsDead)
            {
                return;
            }

            switch (effect)
            {
                case CellEffect.drown:
                    Singleton<EffectsManager>.Instance.CreateEffect(EffectType.waterSplash, transform.position);
                    InstantDeath();
                    break;
                case CellEffect.toxicDrown:
                    Singleton<EffectsManager>.Instance.CreateEffect(EffectType.toxicSplash, transform.position);
                    InstantDeath();
                    break;
                case CellEffect.fall:
                    // A fall plays the fall effect and dies only when it ends; the IsDead check in
                    // InstantDeath makes repeated calls do nothing. Effects not listed leave the
                    // hero untouched.
                    Singleton<ObjectsEffectManager>.Instance.AddEffect(gameObject, ObjectEffectType.fall, InstantDeath);
                    break;
            }
        }

        protected virtual void Death()
        {
            // IsDead is set before the death is played, so hits, heals, mana and pushes are
            // ignored meanwhile.
            IsDead = true;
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
        /// The death has been played: the room is left for the previous one or the checkpoint.
        /// </summary>
        protected virtual void OnDeath()
        {
            // The death handler takes the tutorial flag and the hero's object.
            new DeathHandler(new DeathPenalty(transform), TutorPlayer, gameObject).OnDeath();
        }

        #endregion

        /// <summary>
        /// A hero switched off in the middle of a move no longer holds the move's block.
        /// </summary>
        protected void OnDisable()
        {
            // Releases the block only when a move was under way, matching the one Block call in
            // StartMoving.
            if (IsMoving)
            {
                IsMoving = false;
                _battleManager?.Blocker.Unblock(Blocks.CELL_MOVE_DONE);
            }
        }

        private void StartMoving()
        {
            IsMoving = true;
            _battleManager?.Blocker.Block(Blocks.CELL_MOVE_DONE);
        }

        private void FinishMoving()
        {
            IsMoving = false;
            _battleGround?.SetPlayerPos(transform.position);
            _battleManager?.Blocker.Unblock(Blocks.CELL_MOVE_DONE);
            // The floor is checked after the new cell is written, so it reads where the hero
            // landed; this can lead to OnEffect and death.
            GetComponentInChildren<ICellEffector>()?.Check();
        }
    }
}
