/*
 * A tower that buffs the monsters under the same parent transform. While its UUID is unsaved, Init
 * adds one shared CharActiveEffect, of type AddAttack with value 1, to the CharEffectsManager of
 * each such Monster. RemoveAttack takes that same instance back out when health falls below 0.01
 * or when the component is disabled. Hits count only while _active is true, and SetActivate may
 * change _active once per turn, until TurnFinished resets the gate. A tower whose UUID was saved
 * earlier starts spent: its animator is inactive, its health is hidden and its collider is tagged
 * "wall".
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.BattleColliders;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Monsters;
using LordAmbermaze.Player.ActiveEffects;
using UnityEngine;

namespace LordAmbermaze.Obstacles
{
    public class TowerAttack : UUID, IObstacle, IDamageable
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
            _collider.Init(this, null, Group.Enemy);

            if (!used_id())
            {
                AddAttack();
            }
            else
            {
                _anim.SetBool("active", false);
                _health.Hide();
                _collider2.tag = "wall";
            }

            return true;
        }

        private void AddAttack()
        {
            // Monsters are searched among all descendants of the parent, so the tower needs a
            // parent and affects only monsters under it.
            var allMonsters = transform.parent.GetComponentsInChildren<Monster>();
            foreach (var monster in allMonsters)
            {
                CharEffectsManager res = monster.GetComponentInChildren<CharEffectsManager>();
                // Monsters without a CharEffectsManager are skipped.
                if (res != null)
                {
                    res.AddEffect(activeEffect);
                }
            }
        }

        private void RemoveAttack()
        {
            var allMonsters = transform.parent.GetComponentsInChildren<Monster>();
            foreach (var monster in allMonsters)
            {
                CharEffectsManager res = monster.GetComponentInChildren<CharEffectsManager>();
                if (res != null)
                {
                    // The same instance that AddAttack added is passed back here.
                    res.RemoveEffect(activeEffect);
                }
            }
        }

        private bool _couldUpdate = true;
        private bool _active = true;

        /// <summary>
        /// One instance is shared by all monsters this tower affects.
        /// </summary>
        private CharActiveEffect activeEffect = new CharActiveEffect(new CharEffectConfig(CharEffectType.AddAttack, 1), null);

        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, TurnFinished);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, TurnFinished);

            // A spent tower never added the effect, so disabling removes it only while the UUID is
            // still unsaved.
            if (!used_id())
            {
                RemoveAttack();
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
            RemoveAttack();
        }

        public void SetActivate(bool activate)
        {
            // One change per turn: after a call, further calls are ignored until TurnFinished sets
            // _couldUpdate again.
            if (!_couldUpdate) return;
            _couldUpdate = false;
            _active = activate;
        }

        public void GetHit(DamageDetails damage)
        {
            if (!_active) return;
            if (_health == null) return;

            SoundManager.PlaySound(SoundType.objectHit);

            // A returned value under 0.01 breaks the tower; anything higher only triggers the
            // damage handler's hit response.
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
                // Saving the UUID means a later Init skips AddAttack and shows the spent state.
                save_id();
            }

            _anim.SetBool("active", false);
            // If SetActivate already ran this turn, this call leaves _active unchanged.
            SetActivate(false);
            RemoveAttack();
            _health.Hide();
            _collider2.tag = "wall";
        }
    }
}
