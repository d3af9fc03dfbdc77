/*
 * Per-frame input driver for a one-dimensional list. The owner calls CustomUpdate each frame; a
 * press along the subclass's positive or negative axis moves the IListSelector and passes the new
 * index to onSelect, and Use or Jump passes the current index to onClick. Subclasses only choose
 * which axis names count as forward and backward.
 */
using System;
using UnityEngine;

namespace WELSANIA.Core.Selector
{
    public abstract class ListSelectorInput : ISelectorInput
    {
        private readonly IListSelector _listSelector;
        
        private readonly Action<int> _onSelect;
        private readonly Action<int> _onClick;

        protected abstract string PositiveDirection { get; }
        protected abstract string NegativeDirection { get; }

        public ListSelectorInput(IListSelector listSelector, Action<int> onSelect, Action<int> onClick)
        {
            _listSelector = listSelector;
            _onClick = onClick;
            _onSelect = onSelect;
        }

        public void CustomUpdate()
        {
            HandleInput();
        }

        private delegate int SelectionFunc();

        private void HandleInput()
        {
            // At most one move per frame, and positive wins when both are down. The move runs
            // before the click check, so a move and a click in the same frame click the newly
            // selected index.
            if (ButtonWrap.IsAxisDown(PositiveDirection))
                MoveSelection(_listSelector.MovePositive);
            else if (ButtonWrap.IsAxisDown(NegativeDirection))
                MoveSelection(_listSelector.MoveNegative);

            if (ButtonWrap.GetButtonDown(CommonButtons.Use) || ButtonWrap.GetButtonDown(CommonButtons.Jump))
                _onClick(_listSelector.SelectedId);
        }

        private void MoveSelection(SelectionFunc selectionFunc)
        {
            var id = selectionFunc.Invoke();
            _onSelect.Invoke(id);
        }
    }
}
