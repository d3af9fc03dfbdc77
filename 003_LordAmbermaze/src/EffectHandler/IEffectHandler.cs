using LordAmbermaze.Core;

namespace LordAmbermaze.EffectHandler
{
    /// <summary>
    /// Reacts to one cell effect; EffectHandlingManager picks it by CellEffectType.
    /// </summary>
    public interface IEffectHandler
    {
        CellEffect CellEffectType { get; }
        void Handle();
    }
}
