/*
 * List input where Right advances to the next index and Left goes back; selection, wrapping and
 * click handling all come from ListSelectorInput.
 */
using System;

namespace WELSANIA.Core.Selector
{
    public class HorizontalListSelectorInput : ListSelectorInput
    {
        public HorizontalListSelectorInput(IListSelector listSelector, Action<int> onSelect, Action<int> onClick) : 
            base(listSelector, onSelect, onClick)
        {
        }

        protected override string PositiveDirection => Direction.Right;
        protected override string NegativeDirection => Direction.Left;
    }
}
