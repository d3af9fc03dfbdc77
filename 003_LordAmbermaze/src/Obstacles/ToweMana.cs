/*
 * A mana tower. While its UUID is unsaved, Init calls PlayerState.DisableMana. DisablePlayerMana,
 * which calls PlayerState.EnableMana, runs when the tower's health falls below 0.01 or when the
 * component is disabled. GetHit ignores hits while _active is false, and SetActivate may change
 * _active only once between TurnFinished events. If the UUID was saved earlier, Init shows the
 * tower as already spent: the animator's "active" flag is off, health is hidden and the collider
 * is tagged "wall".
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
    public class ToweMana : UUID, IObstacle, IDamageable
    {
        private IBattleCollider _collider;
        private IHealth _health;
        private IDamageHandler _damageHandler;
        private Animator _anim;
        private Sounds.Sounds _sounds;

        private InvincibleResistance resitance = new InvincibleResistance();

        [SerializeField]
        private Collider2D _collider2;

        public bool Init(Battle.IBattleManager battleManager)
        {
            _sounds = GetComponentInChildren<Sounds.Sounds>();
            _health = GetComponentInChildren<IHealth>();
            _damageHandler = GetComponentInChildren<IDamageHandler>();
            _damageHandler.Init(transform);
            _health?.Init(transform);
            _anim = transform.GetComponentInChildren<Animator>();
            _collider = GetComponentInChildren<IBattleCollider>();
            // The tower registers itself as the IDamageable in the enemy group, so hits arrive at
            // GetHit.
            _collider.Init(this, null, Group.Enemy);

            if (!used_id())
            {
                PlayerState.DisableMana();
            }
            else
            {
                _anim.SetBool("active", false);
                // Health is dereferenced here without the null check used a few lines above.
                _health.Hide();
                _collider2.tag = "wall";
            }

            return true;
        }

        private void DisablePlayerMana() => PlayerState.EnableMana();

        private bool _couldUpdate = true;
        private bool _active = true;

        private CharActiveEffect activeEffect = new CharActiveEffect(new CharEffectConfig(CharEffectType.AddAttack, 1), null);

        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, TurnFinished);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, TurnFinished);

            // A tower that is still unbroken calls EnableMana when disabled, so mana is not left
            // off after this object goes away.
            if (!used_id())
            {
                DisablePlayerMana();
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
            DisablePlayerMana();
        }

        public void SetActivate(bool activate)
        {
            // _couldUpdate allows one change per turn, and TurnFinished reopens it; a second call
            // in the same turn leaves _active as it was.
            if (!_couldUpdate) return;
            _couldUpdate = false;
            _active = activate;
        }

        public void GetHit(DamageDetails damage)
        {
            if (!_active) return;
            if (_health == null) return;

            SoundManager.PlaySound(SoundType.objectHit);

            // Any returned value under 0.01 counts as broken; otherwise only the damage handler's
            // hit response runs.
            if (_health.ChangeHealth(-damage.Amount) < 0.01f)
            {
                TryDeactivate();
            }
            else
            {
                _damageHandler?.GetHit();
            }
        }

        private void TryDeactivate()
        {
            if (!used_id())
            {
                // Saving the UUID makes a later Init start the tower in the spent state.
                save_id();
            }

            _anim.SetBool("active", false);
            SetActivate(false);
            DisablePlayerMana();
            _health.Hide();
            _collider2.tag = "wall";
        }
    }
}
