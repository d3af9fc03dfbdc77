/*
 * Pairs an input device with the object shown for it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace WELSANIA.Core
{
    [System.Serializable]
    public class ControlHint
    {
        public InputDevice device;
        public GameObject gameObject;
    }
}
