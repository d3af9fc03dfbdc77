/*
 * Copies the inspector-set levelType, B1L0 by default, into ComicsLevelStarter's static field
 * before asking ScenesManager to start the comics scene.
 */
using LordAmbermaze.Level;
using UnityEngine;

namespace LordAmbermaze.ScenesManagement {
    public class StartInitComicsScene : MonoBehaviour {
        public NextLevelType levelType = NextLevelType.B1L0;
        public void Execute() {
            ComicsLevelStarter.levelType = levelType;
            ScenesManager.StartInitComics();
        }
    }
}
