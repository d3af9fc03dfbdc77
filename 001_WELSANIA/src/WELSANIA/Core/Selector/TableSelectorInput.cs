/*
 * Same per-frame flow as RowSelectorInput, but both callbacks receive the selection as separate X
 * and Y coordinates rather than a flat index.
 */
using System;
using UnityEngine;

namespace WELSANIA.Core.Selector
{
    public class TableSelectorInput : ITableSelectorInput
    {
        private readonly ITableSelector _tableSelector;
        
        private readonly Action<int, int> _onSelect;
        private readonly Action<int, int> _onClick;

        public TableSelectorInput(ITableSelector tableSelector, Action<int,int> onSelect, Action<int,int> onClick)
        {
            _onSelect = onSelect;
            _onClick = onClick;
            _tableSelector = tableSelector;
        }

        public void CustomUpdate()
        {
            HandleInput();
        }

        private void OnSelect(EMoveDirection direction)
        {
            // The flat index that MoveDirection returns is discarded; the coordinates are read
            // back from the selector after the move.
            _tableSelector.MoveDirection(direction);
            _onSelect.Invoke(_tableSelector.SelectedXId, _tableSelector.SelectedYId);
        }

        private void HandleInput()
        {
            if (ButtonWrap.IsAxisDown(Direction.Right))
                OnSelect(EMoveDirection.Right);
            else if (ButtonWrap.IsAxisDown(Direction.Left))
                OnSelect(EMoveDirection.Left);

            if (ButtonWrap.IsAxisDown(Direction.Up))
                OnSelect(EMoveDirection.Up);
            else if (ButtonWrap.IsAxisDown(Direction.Down))
                OnSelect(EMoveDirection.Down);

            // The click reports coordinates after any moves made earlier in this call.
            if (ButtonWrap.GetButtonDown(CommonButtons.Use) || ButtonWrap.GetButtonDown(CommonButtons.Jump))
                _onClick(_tableSelector.SelectedXId, _tableSelector.SelectedYId);
        }
    }
}
