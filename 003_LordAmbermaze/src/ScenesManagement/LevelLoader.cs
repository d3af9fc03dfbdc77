/*
 * On start, asks the assigned ScenesManager to load room 1 and schedules room 2 through
 * Utils.SetTimeOut with an argument of 5.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player;
using UnityEngine;
using SceneManager = UnityEngine.SceneManagement.SceneManager;
using LoadSceneMode = UnityEngine.SceneManagement.LoadSceneMode;

namespace LordAmbermaze.ScenesManagement
{
    public class LevelLoader : MonoBehaviour
    {
        [SerializeField]
        private ScenesManager _sceneManager;
        private void Start()
        {
            _sceneManager.LoadRoom(1);
            Utils.SetTimeOut(() =>
            {
                _sceneManager.LoadRoom(2);
            }, 5);
        }

        /// <summary>
        /// Must run as a coroutine. It starts an additive async load, so existing scenes stay
        /// loaded, and yields once per frame until isDone.
        /// </summary>
        public IEnumerator LoadScene(string sceneName)
        {
            AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            while (!asyncLoad.isDone)
            {
                yield return null;
            }
        }
    }
}
