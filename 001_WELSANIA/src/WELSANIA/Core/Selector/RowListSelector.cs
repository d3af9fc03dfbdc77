/*
 * Moves a selection through items laid out in rows of fixed length, where only the last row may be
 * partly filled. X and Y are tracked separately and combined into a flat index, X plus Y times row
 * length. MoveDirection dispatches each direction to its handler and returns that index.
 * Horizontal moves wrap within the row, or within the filled slots of the last row, and vertical
 * moves landing on the last row pull X back onto a filled slot.
 */
using System;
using System.Collections.Generic;
using Mathf = UnityEngine.Mathf;

namespace WELSANIA.Core.Selector
{
    public class RowListSelector : ITableSelector
    {
        public int SelectedId => SelectedXId + SelectedYId * _itemsCountX;
        public int SelectedXId { get; private set; }
        public int SelectedYId { get; private set; }
        private readonly int _itemsCountX;
        private readonly int _itemsCountY;
        private readonly int _itemsCount;
        private readonly Dictionary<EMoveDirection, Action> _directionActions;

        public RowListSelector(int itemsCount, int rowLength)
        {
            _itemsCount = itemsCount;
            _itemsCountX = rowLength;
            // Row count rounds up: 7 items in rows of 3 give 3 rows, and the last row holds one
            // item.
            _itemsCountY = (int)(Mathf.Ceil((float)itemsCount / rowLength));
            _directionActions = new Dictionary<EMoveDirection, Action>()
            {
                { EMoveDirection.Right, MoveRight },
                { EMoveDirection.Left, MoveLeft },
                { EMoveDirection.Up, MoveUp },
                { EMoveDirection.Down, MoveDown },
            };
        }

        public int MoveDirection(EMoveDirection direction)
        {
            // A direction without a handler, such as Clockwise, leaves the selection unchanged but
            // still returns the current index.
            if (_directionActions.TryGetValue(direction, out Action action) && action != null)
                action();
            return SelectedId;
        }

        public void Refresh()
        {
            SelectedXId = 0;
            SelectedYId = 0;
        }    
        
        /// <summary>
        /// On the last row this is the last filled X: 7 items in rows of 3 leave 9 - 7 = 2 empty
        /// slots, giving 3 - 2 - 1 = 0. Other rows give (Y + 1) * row length - 1, and every caller
        /// here uses it only while Y is the last row.
        /// </summary>
        private int GetMaxRowEl()
        {
            if (SelectedYId == _itemsCountY - 1)
            {// bot
                var bottomRowEl = _itemsCountY * _itemsCountX - _itemsCount;
                return _itemsCountX - bottomRowEl - 1;
            }
            else
            {// average
                return (SelectedYId + 1) * _itemsCountX - 1;
            }
        }

        /// <summary>
        /// Wraps across the row width, or across the filled slots of the short last row. With
        /// fewer than two items there is nothing to move.
        /// </summary>
        private void MoveRight()
        {
            if (_itemsCount < 2)
                return;
            
            var minX = 0;
            var maxX = SelectedYId == _itemsCountY - 1 ? GetMaxRowEl() : _itemsCountX - 1;

            SelectedXId++;

            if (SelectedXId > maxX)
                SelectedXId = minX;
        }

        private void MoveLeft()
        {
            if (_itemsCount < 2)
                return;
            
            var minX = 0;
            var maxX = SelectedYId == _itemsCountY - 1 ? GetMaxRowEl() : _itemsCountX - 1;

            SelectedXId--;

            if (SelectedXId < minX)
                SelectedXId = maxX;
        }

        private void MoveUp()
        {
            if (_itemsCount < 2)
                return;
            
            SelectedYId--;

            if (SelectedYId < 0)
            {
                // Wrapping from the top to the last row clamps X: with 7 items in rows of 3, X 2
                // lands on X 0 of row 2, flat index 6.
                SelectedYId = _itemsCountY - 1;

                int maxXId = GetMaxRowEl();
                if (SelectedXId > maxXId)
                    SelectedXId = maxXId;
            }
        }

        private void MoveDown()
        {
            if (_itemsCount < 2)
                return;
            
            SelectedYId++;
            
            if (SelectedYId > _itemsCountY - 1)
            {
                // Wrapping to row 0 needs no clamp, because every row except the last is full.
                SelectedYId = 0;
            }
            else if (SelectedYId == _itemsCountY - 1)
            {
                int maxXId = GetMaxRowEl();
                if (SelectedXId > maxXId)
                    SelectedXId = maxXId;
            }
        }
    }
}
