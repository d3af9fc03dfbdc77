/*
 * Activates only the listed objects whose device equals GamepadDetector's current device. It
 * applies once on Start and again on each InputDeviceChanged event until destroyed.
 */
using System;
using UnityEngine;

namespace WELSANIA.Core
{
    [Serializable]
    public class InputDependEl
    {
        public GameObject Obj;
        public InputDevice Device;
    }

    public class InputDependObj : MonoBehaviour
    {
        [SerializeField] private InputDependEl[] _elements;

        void Start()
        {
            EventManager.StartListening(CommonEventList.InputDeviceChanged, OnDeviceChange);
            OnDeviceChange();
        }

        private void OnDestroy()
        {
            EventManager.StopListening(CommonEventList.InputDeviceChanged, OnDeviceChange);
        }

        private void OnDeviceChange()
        {
            var dv = GamepadDetector.getInputDevice();

            foreach (var el in _elements)
            {
                // Compares against the raw detected device, with no keyboard or gamepad override
                // as in ControlsImage.
                el.Obj.SetActive(el.Device == dv);
            }
        }
    }
}
