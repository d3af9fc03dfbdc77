/*
 * The medal ranks, declared from None through Gold.
 */
namespace LordAmbermaze.UI.FinishStat.MedalCalculator
{
    public enum MedalType
    {
        None,
        Bronze,
        Silver,
        Gold
    }
}
