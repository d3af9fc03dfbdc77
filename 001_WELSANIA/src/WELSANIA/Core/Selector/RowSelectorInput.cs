/*
 * Per-frame input driver for a row-based table selector. Each CustomUpdate call can make one
 * horizontal and one vertical move, passing the flat index after each move to onSelect. It then
 * passes the current flat index to onClick when Use or Jump is pressed.
 */
using System;
using UnityEngine;

namespace WELSANIA.Core.Selector
{
    public class RowSelectorInput : ITableSelectorInput
    {
        private readonly ITableSelector _tableSelector;
        
        private readonly Action<int> _onSelect;
        private readonly Action<int> _onClick;

        public RowSelectorInput(ITableSelector tableSelector, Action<int> onSelect, Action<int> onClick)
        {
            _tableSelector = tableSelector;
            _onClick = onClick;
            _onSelect = onSelect;
        }

        public void CustomUpdate()
        {
            HandleInput();
        }

        private delegate int SelectionFunc();

        private void OnSelect(EMoveDirection direction)
        {
            var id = _tableSelector.MoveDirection(direction);
            _onSelect.Invoke(id);
        }

        private void HandleInput()
        {
            // Right wins over Left and Up wins over Down when both are held. A diagonal press
            // moves twice and calls onSelect twice in the same frame. A click in that frame sees
            // the index after both moves.
            if (ButtonWrap.IsAxisDown(Direction.Right))
                OnSelect(EMoveDirection.Right);
            else if (ButtonWrap.IsAxisDown(Direction.Left))
                OnSelect(EMoveDirection.Left);

            if (ButtonWrap.IsAxisDown(Direction.Up))
                OnSelect(EMoveDirection.Up);
            else if (ButtonWrap.IsAxisDown(Direction.Down))
                OnSelect(EMoveDirection.Down);

            if (ButtonWrap.GetButtonDown(CommonButtons.Use) || ButtonWrap.GetButtonDown(CommonButtons.Jump))
                _onClick(_tableSelector.SelectedId);
        }
    }
}
