/*
 * Input filter that reports a direction once when it is first pressed, then again on later calls
 * once it is held past a delay. Each direction's first-press time is kept in a dictionary and
 * removed when the axis returns inside the dead zone. InputType records whether the last accepted
 * input was a push or a hold. After any hold fires, other directions already in the dictionary
 * also fire as holds within a short window.
 */
using WELSANIA.Core;
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.Player.InputMode
{
    public class HoldAfterTimeMode : IInputMode
    {
        private float delayBeforeSwitch = 0.3f;
        private float modeDeactivationTime = 0.3f;
        private float lastHoldActivateTime = -1f;
        private Dictionary<EMoveDirection, float> directionUsed = new Dictionary<EMoveDirection, float>();
        public InputModeType InputType;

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
                float time = Time.realtimeSinceStartup;
                if (!directionUsed.ContainsKey(eMoveDirection))
                {
                    directionUsed.Add(eMoveDirection, time);
                    InputType = InputModeType.Push;
                    return true;
                }
                else
                {
                    float directionActivateTime = directionUsed[eMoveDirection];
                    float timeDelay = time - directionActivateTime;
                    float holdTimeDelay = time - lastHoldActivateTime;
                    // With the 0.3 s values, a press at 1.0 is rejected at 1.2 and fires as Hold
                    // at 1.35. lastHoldActivateTime becomes 1.35, so calls before 1.65 also fire,
                    // and holding repeats on every call.
                    if (timeDelay > delayBeforeSwitch || holdTimeDelay < modeDeactivationTime)
                    {
                        lastHoldActivateTime = time;
                        InputType = InputModeType.Hold;
                        return true;
                    }
                }
            }
            else
                directionUsed.Remove(eMoveDirection);
            return false;
        }

    }
}
