/*
 * A tower that blocks the player's arrow skills. While its UUID is unsaved, Init calls
 * PlayerState.DisableArrowsSkills, and EnableArrowSkills restores the skills when its health falls
 * below 0.01 or when it is disabled. When destroyable is set, breaking runs TryDestroy: it sets
 * the animator's "destroy" flag, hides health and restores the arrows without saving the UUID.
 * CustomDestroy, when called, deactivates the object and removes it from the battle ground.
 * Otherwise the tower saves its UUID and stays as a spent wall, which is also how Init shows it
 * later.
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
    public class TowerBow : UUID, IObstacle, IDamageable, IDestroyableTower
    {
        private IBattleCollider _collider;
        private IHealth _health;
        private IDamageHandler _damageHandler;
        private Animator _anim;
        private Sounds.Sounds _sounds;
        private Battle.IBattleManager _battleManager;

        /// <summary>
        /// Chooses which of the two break paths TryDeactivate takes.
        /// </summary>
        public bool destroyable;
        private SlotType _slotType = SlotType.Obstacle;

        private InvincibleResistance resitance = new InvincibleResistance();

        [SerializeField]
        private Collider2D _collider2;

        public bool Init(Battle.IBattleManager battleManager)
        {
            // This field is read only by CustomDestroy, which needs the battle ground.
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
                PlayerState.DisableArrowsSkills();
            }
            else
            {
                _anim.SetBool("active", false);
                _health.Hide();
                _collider2.tag = "wall";
            }
            return true;
        }

        private void EnableArrowSkills() => PlayerState.EnableArrowsSkills();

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

            // An unbroken tower gives the arrow skills back when disabled, so they are not left
            // blocked.
            if (!used_id())
            {
                EnableArrowSkills();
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
            EnableArrowSkills();
        }

        public void SetActivate(bool activate)
        {
            // One change per turn; TurnFinished sets _couldUpdate back to true.
            if (!_couldUpdate) return;
            _couldUpdate = false;
            _active = activate;
        }

        public void GetHit(DamageDetails damage)
        {
            if (!_active) return;
            if (_health == null) return;

            SoundManager.PlaySound(SoundType.objectHit);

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

        private void TryDeactivate()
        {
            // The destroyable path does not save the UUID, so a later Init that still finds it
            // unsaved blocks the arrows again.
            if (destroyable)
            {
                TryDestroy();
                return;
            }

            if (!used_id())
            {
                save_id();
            }

            _anim.SetBool("active", false);
            SetActivate(false);
            EnableArrowSkills();
            _health.Hide();
            _collider2.tag = "wall";
        }

        public void TryDestroy()
        {
            // Unlike the spent-wall path, this path leaves the collider's tag unchanged.
            _anim.SetBool("destroy", true);
            SetActivate(false);
            EnableArrowSkills();
            _health.Hide();
        }

        public void CustomDestroy()
        {
            gameObject.SetActive(false);
            _battleManager.BattleGround.RemoveObstacle(this);
        }
    }
}
