/*
 * Declares GetHit, which takes an HpType.
 */
namespace LordAmbermaze.Core
{
    public interface IPlayerDamageHandler
    {
        void GetHit(HpType hpType);
    }
}
