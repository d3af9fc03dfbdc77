/*
 * Stateless input filter: a direction counts as pressed on every call while the axis lies beyond
 * the dead-zone value on the requested side.
 */
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Player.InputMode
{
    public class HoldMode : IInputMode
    {
        private bool checkCondition(float axis, bool positive)
        {
            if (positive)
                return axis > Utils.axis_min_value;
            return axis < -Utils.axis_min_value;
        }

        public bool HandleDirection(float axis, bool positive, EMoveDirection eMoveDirection)
        {
            return checkCondition(axis, positive);
        }

    }
}
