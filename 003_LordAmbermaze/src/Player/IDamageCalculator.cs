using System.Collections.Generic;
using LordAmbermaze.Core;

namespace LordAmbermaze.Player
{
    /// <summary>
    /// The hero's melee damage: CalcEffects once per attack, then GetDamage per target.
    /// </summary>
    public interface IDamageCalculator
    {
        void CalcEffects(IEnumerable<IBattleCollider> attackedColliders);
        float GetDamage(IBattleCollider attackedCollider);
    }
}
