using System;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LordAmbermaze.ScenesManagement
{
    /// <summary>
    /// Loads the game's scenes. Each mode begins in its own scene ("Init", "InitPrologue",
    /// "InitLava", "InitComics"); rooms are added to it one at a time, plus one side room. A room's
    /// scene is "Room" followed by its SceneId, e.g. "Room12".
    /// </summary>
    public class ScenesManager : MonoBehaviour
    {
        private const string MainMenuScene = "Main menu";

        private string _roomScene;
        private string _additionalScene;

        public static void LoadSceneS(string sceneName)
        {
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        public static void StartInit() => SceneManager.LoadScene("Init");

        public static void StartInitPrologue() => SceneManager.LoadScene("InitPrologue");

        public static void StartInitLava() => SceneManager.LoadScene("InitLava");

        public static void StartInitComics() => SceneManager.LoadScene("InitComics");

        public static void StartDemoFinish() => SceneManager.LoadScene("DemoFinish");

        /// <summary>
        /// Leaves the game for the main menu.
        /// </summary>
        public static void FinishGame() => SceneManager.LoadScene(MainMenuScene);

        /// <summary>
        /// Replaces the loaded room with room sceneId; onLoaded runs once it is in.
        /// </summary>
        public void LoadRoom(int sceneId, Action onLoaded = null)
        {
            Unload(_roomScene);
            _roomScene = RoomSceneName(sceneId);
            Load(_roomScene, onLoaded);
        }

        /// <summary>
        /// Shows a side room next to the current one and raises SceneLoaded once it is in.
        /// </summary>
        public void LoadAdditionalRoomScene(int sceneId)
        {
            Unload(_additionalScene);
            _additionalScene = RoomSceneName(sceneId);
            Load(_additionalScene, () => EventManager.TriggerEvent(EventList.SceneLoaded));
        }

        public void UnloadAdditionalScene()
        {
            Unload(_additionalScene);
            _additionalScene = null;
        }

        private static string RoomSceneName(int sceneId) => "Room" + sceneId;

        private static void Load(string sceneName, Action onLoaded)
        {
            var operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
            if (operation != null && onLoaded != null)
                operation.completed += _ => onLoaded();
        }

        private static void Unload(string sceneName)
        {
            if (sceneName != null && SceneManager.GetSceneByName(sceneName).isLoaded)
                SceneManager.UnloadSceneAsync(sceneName);
        }
    }
}
