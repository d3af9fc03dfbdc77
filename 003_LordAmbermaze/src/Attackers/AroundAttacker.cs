/*
 * Bomb-style attacker whose damage adds the value returned for the ArroundAttackDamage active
 * effect when it is positive. A base of 2 with a modifier of 1 deals 3, while a zero or negative
 * modifier leaves 2.
 */
using LordAmbermaze.Damage;
using LordAmbermaze.Player.State;
using LordAmbermaze.Core;

namespace LordAmbermaze.Attackers
{
    public class AroundAttacker : BombAttacker
    {
        protected override DamageDetails GetDamageDetails()
        {
            float damageAmount = _damageAmount;
            var modAmount = GameMaster.PlayerSystem.ActiveEffectsManager.UseEffect(ActiveEffectType.ArroundAttackDamage);
            if (modAmount > 0)
            {
                damageAmount += modAmount;
            }
            _damageDetails = new DamageDetails(damageAmount, _attackGroup, _damageType, null, null, null, false);
            return _damageDetails;
        }
    }
}
