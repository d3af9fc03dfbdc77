/*
 * Applies a hit to health and drives the damage handler from the result. A target that survives
 * gets the hit callback and the hit reaction. A lethal hit sets the killed flag, fires the death
 * callback and starts the handler's death sequence with the finish callback. After that, GetHit
 * ignores further hits, and with no health object every hit counts as non-lethal.
 */
using System;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;

namespace LordAmbermaze.DamageHandler.Logic
{
    public class Damageable : IDamageable
    {
        private readonly IHealth _health;
        private readonly IDamageHandler _damageHandler;
        private readonly Action<DamageDetails> _onHit;
        private readonly Action _onDeath;
        private readonly Action _onDeathAnimFinish;

        private bool _killed = false;
        private bool _destroyed = false;

        public Damageable(IHealth health, IDamageHandler damageHandler, Action<DamageDetails> onHit = null, Action onDeath = null, Action onDeathAnimFinish = null)
        {
            _health = health;
            _damageHandler = damageHandler;
            _onHit = onHit;
            _onDeath = onDeath;
            _onDeathAnimFinish = onDeathAnimFinish;
        }

        public void GetHit(DamageDetails damageDetails)
        {
            if (_killed)
            {
                return;
            }

            if (_health == null)
            {
                _onHit?.Invoke(damageDetails);
                _damageHandler?.GetHit();

                return;
            }

            // Anything below 0.01, not just exactly zero, counts as dead, so a leftover such as
            // 0.004 still kills.
            if (_health.ChangeHealth(-damageDetails.Amount, damageDetails.IgnoreShield) < 0.01f)
            {
                // The flag is set before the callbacks run, so a hit raised from inside them is
                // ignored.
                _killed = true;
                _onDeath?.Invoke();

                Death();
            }
            else
            {
                _onHit?.Invoke(damageDetails);
                _damageHandler?.GetHit();
            }
        }

        public void Death()
        {
            _health.Hide();
            _damageHandler?.Death(_onDeathAnimFinish);
        }
    }
}
