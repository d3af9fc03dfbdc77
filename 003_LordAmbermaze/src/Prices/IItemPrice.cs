using LordAmbermaze.Core;

namespace LordAmbermaze.Prices
{
    /// <summary>
    /// Shows a price next to a shop item.
    /// </summary>
    public interface IItemPrice
    {
        void Init(Price price);
    }
}
