/*
 * Gives a component the battle manager it works with.
 */
using LordAmbermaze.Battle;

namespace LordAmbermaze.Effects
{
    public interface IHaveInitialization
    {
        void Init(IBattleManager battleManager);
    }
}
