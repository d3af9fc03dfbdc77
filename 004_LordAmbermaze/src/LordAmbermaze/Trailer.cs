/*
 * Shows the trailer scene and, after a one-second grace period, lets Use or Jump return to the
 * main menu. The exit fades the screen out, waits a second, loads "Main menu" additively, polls
 * until it finishes, fades back in and unloads the "Trailer" scene.
 */
using System.Collections;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.ScenesManagement;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LordAmbermaze
{
    public class Trailer : MonoBehaviour
    {
        private bool active = false;

        [SerializeField] private ScenesManager _scenesManager;

        void Start()
        {
            EventManager.TriggerEvent(EventList.ScreenShow);
            Utils.Instance.setTimeOut(() => { active = true; }, 1f);
        }

        private void Update()
        {
            if (InputManagerC.GetButtonDown(CommonButtons.Use) || InputManagerC.GetButtonDown(CommonButtons.Jump))
            {
                if (active)
                {
                    // Clearing active first means repeated presses start the exit sequence only
                    // once.
                    active = false;
                    LoadMainMenu();
                }
            }
        }

        private void LoadMainMenu()
        {
            StartCoroutine(MainMenuProcess());
        }

        IEnumerator MainMenuProcess()
        {
            EventManager.TriggerEvent(EventList.ScreenHide);
            yield return new WaitForSeconds(1);
            var menuLoading = SceneManager.LoadSceneAsync("Main menu", LoadSceneMode.Additive);
            while (!menuLoading.isDone)
            {
                yield return null;
            }

            EventManager.TriggerEvent(EventList.ScreenShow);
            SceneManager.UnloadSceneAsync("Trailer");
        }
    }
}
