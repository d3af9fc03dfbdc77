/*
 * Wraps ScenesManager.StartDemoFinish in a component method that can be called on a scene object.
 */
using UnityEngine;

namespace LordAmbermaze.ScenesManagement {
    public class StartDemoFinishScene : MonoBehaviour {
        public void Execute() {
            ScenesManager.StartDemoFinish();
        }
    }
}
