/*
 * A tower that confuses the player while it stands. When its UUID is unsaved, Init calls
 * PlayerState.EnablePlayerConfuse and sets _activated. DisablePlayerConfuse undoes this at most
 * once, whether on break, on disable or when a StartRoomTransition event fires. Damage follows a
 * per-turn SetActivate gate, and breaking takes either the destroyable path or the spent-wall
 * path. Unlike the mana, attack, bow and shield towers, this one plays no hit sound.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player;
using LordAmbermaze.Player.ActiveEffects;
using UnityEngine;

namespace LordAmbermaze.Obstacles
{
    public class TowerConfuse : UUID, IObstacle, IDamageable, IDestroyableTower
    {
        private IBattleCollider _collider;
        private IHealth _health;
        private IDamageHandler _damageHandler;
        private Animator _anim;
        private Sounds.Sounds _sounds;

        public bool destroyable;

        private InvincibleResistance resitance = new InvincibleResistance();

        [SerializeField]
        private Collider2D _collider2;

        /// <summary>
        /// Records that this tower turned confusion on, so DisablePlayerConfuse clears it only when
        /// this tower set it, and only once.
        /// </summary>
        private bool _activated;
        private Battle.IBattleManager _battleManager;

        public bool Init(Battle.IBattleManager battleManager)
        {
            _battleManager = battleManager;
            _sounds = GetComponentInChildren<Sounds.Sounds>();
            _health = GetComponentInChildren<IHealth>();
            _damageHandler = GetComponentInChildren<IDamageHandler>();
            _damageHandler.Init(transform);
            _health?.Init(transform);
            _anim = transform.GetComponentInChildren<Animator>();
            _collider = GetComponentInChildren<IBattleCollider>();
            _collider.Init(this, null, Group.Enemy);

            if (!used_id())
            {
                PlayerState.EnablePlayerConfuse();
                _activated = true;
            }
            else
            {
                _anim.SetBool("active", false);
                _health.Hide();
                _collider2.tag = "wall";
            }

            return true;
        }

        private void DisablePlayerConfuse()
        {
            if (!_activated) return;

            _activated = false;
            PlayerState.DisablePlayerConfuse();
        }

        private bool _couldUpdate = true;
        private bool _active = true;

        private CharActiveEffect activeEffect = new CharActiveEffect(new CharEffectConfig(CharEffectType.AddAttack, 1), null);

        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, TurnFinished);
            // Listening for room transitions clears the confusion even when the tower is never
            // broken.
            EventManager.StartListening(EventList.StartRoomTransition, DisablePlayerConfuse);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, TurnFinished);
            EventManager.StopListening(EventList.StartRoomTransition, DisablePlayerConfuse);

            if (!used_id())
            {
                // After a room transition has already cleared the confusion, this call does
                // nothing, because _activated is false.
                DisablePlayerConfuse();
            }
        }

        private void TurnFinished()
        {
            _couldUpdate = true;
        }

        private void Activate()
        {
            if (!used_id())
            {
                save_id();
            }

            SetActivate(false);
            DisablePlayerConfuse();
        }

        public void SetActivate(bool activate)
        {
            // One change per turn; TurnFinished sets _couldUpdate again.
            if (!_couldUpdate) return;
            _couldUpdate = false;
            _active = activate;
        }

        public void GetHit(DamageDetails damage)
        {
            if (!_active) return;
            if (_health == null) return;

            // A returned value under 0.01 breaks the tower; anything higher only runs the damage
            // handler's hit response.
            if (_health.ChangeHealth(-damage.Amount) < 0.01f)
            {
                TryDeactivate();
            }
            else
            {
                _damageHandler?.GetHit();
            }
        }

        public void TryDestroy()
        {
            _anim.SetBool("destroy", true);
            SetActivate(false);
            DisablePlayerConfuse();
            _health.Hide();
        }

        public void CustomDestroy()
        {
            gameObject.SetActive(false);
            _battleManager.BattleGround.RemoveObstacle(this);
        }

        private void TryDeactivate()
        {
            // The destroyable path skips saving the UUID, so a later Init that still finds it
            // unsaved confuses the player again.
            if (destroyable)
            {
                TryDestroy();
                return;
            }

            if (!used_id())
            {
                // Saving the UUID makes a later Init show the spent wall and leave the player
                // unconfused.
                save_id();
            }

            _anim.SetBool("active", false);
            SetActivate(false);
            DisablePlayerConfuse();
            _health.Hide();
            _collider2.tag = "wall";
        }
    }
}
