/*
 * Input filter that reports each press once: a direction fires on the first call where its axis
 * passes the dead zone and stays blocked until a call sees the axis back inside.
 */
using System.Collections.Generic;
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze.Player.InputMode
{
    public class PushMode : IInputMode
    {
        private HashSet<EMoveDirection> directionUsed = new HashSet<EMoveDirection>();

        private bool checkCondition(float axis, bool positive)
        {
            if (positive)
                return axis > Utils.axis_min_value;
            return axis < -Utils.axis_min_value;
        }

        public bool HandleDirection(float axis, bool positive, EMoveDirection eMoveDirection)
        {
            if (checkCondition(axis, positive))
            {
                // The set holds directions currently held. For example, axis values 0.9, 0.9, 0,
                // 0.9 on one direction return true, false, false, true.
                if (!directionUsed.Contains(eMoveDirection))
                {
                    directionUsed.Add(eMoveDirection);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
                directionUsed.Remove(eMoveDirection);
            return false;
        }

    }
}
