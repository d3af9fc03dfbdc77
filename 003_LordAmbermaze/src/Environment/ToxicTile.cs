/*
 * Lava variant that deals 2 Toxic damage at every turn end while a Player or Enemy is inside its
 * trigger. It drops the two-consecutive-turn rule and shows a stink effect in place of fire.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.Environment
{
    public class ToxicTile : LavaTile
    {
        protected override DamageDetails _damageDetails => new DamageDetails(2, Group.Neutral, DamageType.Toxic);

        protected override void CreateEffect()
        {
            EffectsManager.Instance.CreateEffect(EffectType.stink, transform.position);
        }

        protected override void DoDamage()
        {
            if (_battleManager == null) return;
            IBattleCollider battleCollider = _battleManager.BattleGround.GetTileCharCollider(transform.position);
            // Any tracked collider counts, so damage lands on the first turn a character enters.
            if (_collidersSet.Count > 0)
            {
                battleCollider?.Hit(_damageDetails);
                
                // The effect shows only when the tile collider reports that these damage details
                // will do damage.
                if (battleCollider?.HitWilDoDamage(_damageDetails) == true)
                    CreateEffect();
            }
            
        }
    }
}
