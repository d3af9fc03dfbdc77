/*
 * Wraps ScenesManager.StartInit in a component method that can be called on a scene object.
 */
using UnityEngine;

namespace LordAmbermaze.ScenesManagement {
    public class StartInitScene : MonoBehaviour {
        public void Execute() {
            ScenesManager.StartInit();
        }
    }
}
