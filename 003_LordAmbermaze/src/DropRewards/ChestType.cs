namespace LordAmbermaze.DropRewards
{
    /// <summary>
    /// In the order of their cost in CostCalculator.
    /// </summary>
    public enum ChestType
    {
        none,
        simple,
        gold,
        giga,
        challenge
    }
}
