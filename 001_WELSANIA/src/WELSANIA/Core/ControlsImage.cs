/*
 * Shows only the hint objects whose device matches the current input device. It refreshes on
 * start, on device-change events and on onSelect.
 */
using UnityEngine;


namespace WELSANIA.Core
{
    public class ControlsImage : MonoBehaviour
    {
        public ControlHint[] hints;
        public InputDeviceType deviceType;

        private void Start()
        {
            set_sprite();
            EventManager.StartListening(CommonEventList.InputDeviceChanged, set_sprite);
        }

        private void OnDestroy()
        {
            EventManager.StopListening(CommonEventList.InputDeviceChanged, set_sprite);
        }

        /// <summary>
        /// Casts the int straight to InputDeviceType and reapplies, so the id must match that
        /// enum's numbering.
        /// </summary>
        public void onSelect(int id)
        {
            deviceType = (InputDeviceType) id;
            set_sprite();
        }

        private void set_sprite()
        {
            var dv = GamepadDetector.getInputDevice();

            // A keyboard setting always shows keyboard hints. A gamepad setting shows xbox hints
            // while the keyboard is active, and otherwise keeps the detected device.
            if (deviceType == InputDeviceType.keyboard && dv != InputDevice.keyboard)
            {
                dv = InputDevice.keyboard;
            }
            if (deviceType == InputDeviceType.gamepad && dv == InputDevice.keyboard)
            {
                dv = InputDevice.xbox;
            }

            foreach (var controls_image in hints)
            {
                bool is_active = controls_image.device == dv;
                controls_image.gameObject.SetActive(is_active);
            }
        }
    }
}
