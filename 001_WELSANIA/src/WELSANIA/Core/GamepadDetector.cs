/*
 * Tracks which input device the player last used and exposes it through a persistent singleton.
 * Each Update picks a device type from the joysticks Rewired reports. It overrides the choice to
 * keyboard when the keyboard probe axis moved more recently than the gamepad probe. It raises
 * InputDeviceChanged when the result differs from the last one. It also maps button sprites
 * between the parallel xbox, ps4 and keyboard arrays.
 */
using System;
using UnityEngine;

namespace WELSANIA.Core
{
    public class GamepadDetector : MonoBehaviour
    {
        public static GamepadDetector m_Instance;

        public static GamepadDetector instance
        {
            get
            {
                // Uses a scene instance if one exists, otherwise creates one. The instance is
                // moved to the root before DontDestroyOnLoad, which keeps only root objects alive
                // across scene loads.
                if (m_Instance == null)
                {
                    m_Instance = (GamepadDetector) FindObjectOfType(typeof(GamepadDetector));
                    if (m_Instance == null)
                    {
                        GameObject singleton = new GameObject();
                        m_Instance = singleton.AddComponent<GamepadDetector>();

                        singleton.name = typeof(GamepadDetector) + " (Singleton)";
                    }

                    m_Instance.transform.parent = null;
                    DontDestroyOnLoad(m_Instance);
                }

                return m_Instance;
            }
        }

        private void Awake()
        {
            if (instance != this)
            {
                // Destroys only this component, not its GameObject, so the first instance stays
                // the single detector.
                Destroy(this);
            }
        }

        public Sprite[] xbox_buttons;
        public Sprite[] ps4_buttons;
        public Sprite[] keyboard_buttons;

        /// <summary>
        /// The arrays are parallel: the index found in xbox_buttons selects the entry in the other
        /// array, and a sprite not in xbox_buttons gives null.
        /// </summary>
        public Sprite get_ps4_button(Sprite sprite)
        {
            for (int i = 0; i < xbox_buttons.Length; i++)
            {
                if (xbox_buttons[i] == sprite)
                {
                    return ps4_buttons[i];
                }
            }

            return null;
        }

        public Sprite get_keyboard_button(Sprite sprite)
        {
            for (int i = 0; i < xbox_buttons.Length; i++)
            {
                if (xbox_buttons[i] == sprite)
                {
                    return keyboard_buttons[i];
                }
            }

            return null;
        }

        public static InputDevice getInputDevice()
        {
            return instance.state;
        }

        private float mouseMinMove = 0.1f;
        /// <summary>
        /// Starts true, so the state stays keyboard until a gamepad probe movement is seen, even
        /// with a pad connected.
        /// </summary>
        private bool last_touched_keyboard = true;
        public static bool isXbox()
        {
            return instance.state == InputDevice.xbox;
        }

        public static bool isPs4()
        {
            return instance.state == InputDevice.ps4;
        }

        public static bool isKeyBoard()
        {
            return instance.state == InputDevice.keyboard;
        }

        InputDevice state;
        InputDevice last_state;

        void Update()
        {
            // Precedence is any ps-family pad, then xbox, then any other joystick counted as xbox,
            // then keyboard.
            if (InputManagerC.isPs4())
            {
                state = InputDevice.ps4;
            }
            else if (InputManagerC.isXbox())
            {
                state = InputDevice.xbox;
            }
            else if (InputManagerC.isGamepad())
            {
                state = InputDevice.xbox;
            }
            else
            {
                state = InputDevice.keyboard;
            }

            CheckKeyboardOrGamepad();

            if (last_touched_keyboard)
            {
                state = InputDevice.keyboard;
            }

            if (last_state != state)
            {
                EventManager.TriggerEvent(CommonEventList.InputDeviceChanged);
                last_state = state;
            }
        }


        void CheckKeyboardOrGamepad()
        {
            // The gamepad check runs second, so if both probes exceed 0.1 in one frame the gamepad
            // wins.
            if (Math.Abs(InputManagerC.GetAxis(InputAxis.CheckKeyboard)) > mouseMinMove)
            {
                last_touched_keyboard = true;
            }
            if (Math.Abs(InputManagerC.GetAxis(InputAxis.CheckGamepad)) > mouseMinMove)
            {
                last_touched_keyboard = false;
            }
        }
    }
}
