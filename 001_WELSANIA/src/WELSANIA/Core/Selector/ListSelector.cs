/*
 * Tracks a wrapping selection index over a list of a given size, starting at zero; moving past
 * either end wraps to the other end, and an empty list always reports zero.
 */
namespace WELSANIA.Core.Selector
{
    public class ListSelector : IListSelector
    {
        private int _itemsCount;

        public int SelectedId { get; private set; }

        public ListSelector(int itemsCount)
        {
            _itemsCount = itemsCount;
            Refresh();
        }

        public void ChangeAmount(int amount)
        {
            // SelectedId is left as it is, so after shrinking it can exceed the new last index;
            // Refresh resets it.
            _itemsCount = amount;
        }

        public void Refresh()
        {
            SelectedId = 0;
        }

        public int MovePositive()
        {
            if (_itemsCount == 0)
                return 0;

            SelectedId++;

            // With 3 items, moving on from index 2 gives 3, which wraps to 0; MoveNegative mirrors
            // this, going from 0 to 2.
            if (SelectedId > _itemsCount - 1)
                SelectedId = 0;
            return SelectedId;
        }

        public int MoveNegative()
        {
            if (_itemsCount == 0)
                return 0;

            SelectedId--;

            if (SelectedId < 0)
                SelectedId = _itemsCount - 1;
            return SelectedId;
        }
    }
}
