/*
 * List input where Down advances to the next index and Up goes back; everything else comes from
 * ListSelectorInput.
 */
using System;

namespace WELSANIA.Core.Selector
{
    public class VerticalListSelectorInput : ListSelectorInput
    {
        public VerticalListSelectorInput(IListSelector listSelector, Action<int> onSelect, Action<int> onClick) : 
            base(listSelector, onSelect, onClick)
        {
        }

        protected override string PositiveDirection => Direction.Down;
        protected override string NegativeDirection => Direction.Up;
    }
}
