/*
 * Wraps ScenesManager.StartInitLava in a component method that can be called on a scene object.
 */
using UnityEngine;

namespace LordAmbermaze.ScenesManagement {
    public class StartInitLavaScene : MonoBehaviour {
        public void Execute() {
            ScenesManager.StartInitLava();
        }
    }
}
