/*
 * Wraps ScenesManager.StartInitPrologue in a component method that can be called on a scene
 * object.
 */
using UnityEngine;

namespace LordAmbermaze.ScenesManagement {
    public class StartInitPrologue : MonoBehaviour {
        public void Execute() {
            ScenesManager.StartInitPrologue();
        }
    }
}
