/*
 * Adds edge-triggered input on top of InputManagerC. A directional press check turns a movement
 * axis into a one-shot event through per-direction AxisData state. GetButtonDown latches a pressed
 * button in a static set, so later callers see false until a coroutine observes the button's
 * release. The axis helpers fall back to a second axis name when the first reads near zero.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


namespace WELSANIA.Core
{
    internal class AxisData
    {
        public string axis;
        public comparators comparator;
        private float compare_value;
        public bool last_input;

        public AxisData(string axis, comparators comparator)
        {
            this.axis = axis;
            this.comparator = comparator;
            // Only gt and lt set a threshold, 0.5 and -0.5. Any other comparator keeps 0, and test
            // then checks for a raw value above 0.
            switch (comparator)
            {
                case comparators.gt:
                    compare_value = 0.5f;
                    break;
                case comparators.lt:
                    compare_value = -0.5f;
                    break;
            }
        }

        public bool test()
        {
            float st = InputManagerC.GetAxisRaw(axis);

            switch (comparator)
            {
                case comparators.gt:
                    return st > compare_value;
                case comparators.lt:
                    return st < compare_value;
                default:
                    return st > compare_value;
            }
        }

        /// <summary>
        /// Returns true only on the first call that sees the threshold crossed, then stays false
        /// until a call sees the axis back inside. Example for Right: raw 0.7, 0.8, 0.2, 0.9 gives
        /// true, false, false, true. State changes only when this is called.
        /// </summary>
        public bool handle_key()
        {
            bool now_input = test();
            if (now_input == true)
            {
                if (last_input == false)
                {
                    last_input = true;
                    return true;
                }
            }
            else
            {
                last_input = false;
            }

            return false;
        }
    }

    public class ButtonWrap
    {
        private static System.Collections.IEnumerator _waitProcess;
        private static bool _checkActive;

        private static readonly HashSet<string> Buttons = new HashSet<string>();
        private static readonly Dictionary<string, AxisData> AxisDict;

        public static bool IsAxisDown(string key)
        {
            return isAxisDown(key);
        }

        public static float GetAxis(string axisName, string axisNameRaw = "")
        {
            var act = InputManagerC.GetAxis(axisName);
            // When the first axis reads below Utils.axis_min_value in magnitude, the second name
            // is read instead.
            if (Mathf.Abs(act) < Utils.axis_min_value)
            {
                return InputManagerC.GetAxis(axisNameRaw);
            }

            return act;
        }

        public static bool isAxisDown(string key)
        {
            AxisData axis_data;
            AxisDict.TryGetValue(key, out axis_data);
            return axis_data.handle_key();
        }

        public static bool GetButtonDownS(string button_name)
        {
            return GetButtonDown(button_name);
        }

        /// <summary>
        /// Only the first caller per press sees true. The name is then held in Buttons, and every
        /// later call returns false, even in the same frame, until WaitProcess sees the button
        /// released.
        /// </summary>
        public static bool GetButtonDown(string buttonName)
        {
            if (Buttons.Contains(buttonName))
            {
                return false;
            }

            var result = InputManagerC.GetButtonDown(buttonName);
            if (result)
            {
                Buttons.Add(buttonName);
            }

            // Runs on every call, pressed or not, and StartWait starts the watcher only if none is
            // running.
            StartWait();

            return result;
        }

        private static void StartWait()
        {
            if (_waitProcess != null)
            {
                return;
            }

            _waitProcess = WaitProcess();
            Coroutine.Start(_waitProcess);
        }

        private static System.Collections.IEnumerator WaitProcess()
        {
            // Yields one frame before checking, so a press is never cleared in the frame it was
            // seen. ToArray copies the set because it is modified inside the loop. Clearing
            // _waitProcess at the end lets the next StartWait begin a new watcher.
            while (Buttons.Count > 0)
            {
                yield return null;

                foreach (var b in Buttons.ToArray())
                {
                    if (InputManagerC.GetButtonUp(b))
                    {
                        Buttons.Remove(b);
                    }
                }
            }

            _waitProcess = null;
        }

        public static float GetAxisRaw(string axisName)
        {
            return InputManagerC.GetAxisRaw(axisName);
        }

        public static float GetAxisRaw(string axisName, string axisNameRaw)
        {
            var act = InputManagerC.GetAxisRaw(axisName);
            if (Mathf.Abs(act) < Utils.axis_min_value)
            {
                return InputManagerC.GetAxisRaw(axisNameRaw);
            }

            return act;
        }

// Конструктор для инициализации данных
        static ButtonWrap()
        {
            // Данные для осей
            AxisDict = new Dictionary<string, AxisData>
            {
                {Direction.Left, new AxisData(InputAxis.MoveHorizontal, comparators.lt)},
                {Direction.Right, new AxisData(InputAxis.MoveHorizontal, comparators.gt)},

                {Direction.Down, new AxisData(InputAxis.MoveVertical, comparators.lt)},
                {Direction.Up, new AxisData(InputAxis.MoveVertical, comparators.gt)}
            };
        }
    }
}
