/*
 * Single entry point for handling a cell effect.
 */
using LordAmbermaze.Core;

namespace LordAmbermaze.EffectHandler
{
    public interface IEffectHandlingManager
    {
        void Handle(CellEffect cellEffect);
    }
}
