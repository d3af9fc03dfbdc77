/*
 * At start, loads the scene named Gameplay through ScenesManager.LoadSceneS, unless SceneManager
 * already lists a scene with that name.
 */
using WELSANIA.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player.State;
using LordAmbermaze.UI.Level;
using UnityEngine;
using LevelLoader = LordAmbermaze.ScenesManagement.LevelLoader;
using SceneManager = UnityEngine.SceneManagement.SceneManager;

namespace LordAmbermaze.ScenesManagement
{
    public class GameplayLoader : MonoBehaviour
    {
        private string _sceneName = "Gameplay";
        private bool _isLoaded = false;

        private void Start()
        {
            if (SceneManager.sceneCount > 0)
            {
                // Every index is checked, and any name match sets _isLoaded; the flag is never
                // reset to false.
                for (int i = 0; i < SceneManager.sceneCount; i++)
                {
                    if (SceneManager.GetSceneAt(i).name == _sceneName)
                        _isLoaded = true;
                }
            }
            if (!_isLoaded)
                ScenesManager.LoadSceneS(_sceneName);
        }
    }
}
