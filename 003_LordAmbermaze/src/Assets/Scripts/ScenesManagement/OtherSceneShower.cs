/*
 * Shows an extra room scene over the current one and returns from it, driven by screen fade
 * events. ShowScene blocks hero movement and in-game input, records the room as opened, and starts
 * a hide. While the forward flag is set, the hide handler loads the scene and enables its camera,
 * the scene-loaded handler starts the show, and the show handler fires the requested action event.
 * ReturnSceneBack runs the reverse: hide and unload, show after half a second, then unblock input
 * and run the callback given to ShowScene.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.ScenesManagement;
using UnityEngine;

namespace LordAmbermaze.Assets.Scripts.ScenesManagement
{
    public class OtherSceneShower : MonoBehaviour
    {
        /// <summary>
        /// Assigned in Awake, so it refers to the most recently awakened instance.
        /// </summary>
        public static OtherSceneShower Instance;
        [SerializeField] private GameObject otherSceneCamera;
        public int SceneId => sceneId;
        private bool inProcessForward = false;
        private bool inProcessBackward = false;
        private ScenesManager scenesManager;
        private int sceneId;
        private int prevSceneId;
        private string actionEvent;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            otherSceneCamera.SetActive(false);
            EventManager.StartListening(EventList.SceneLoaded, OnSceneLoaded);
            EventManager.StartListening(EventList.OnScreenShowed, OnScreenShowed);
            EventManager.StartListening(EventList.OnScreenHided, OnScreenHided);
            EventManager.StartListening(EventList.ReturnSceneBack, ReturnSceneBack);

            scenesManager = FindObjectOfType<ScenesManager>();
        }
        
        /// <summary>
        /// Stored by ShowScene but invoked only when the return completes in OnScreenShowed.
        /// </summary>
        Action _callback;

        public void ShowScene(int sceneId, string actionEvent, Action callback)
        {
            _callback = callback;
            this.sceneId = sceneId;
            // The scene id is appended to the event name; for example, "Act" with scene 3 gives
            // "Act3".
            this.actionEvent = actionEvent + sceneId.ToString();

            CommonBlocker.Block(CommonBlocks.HeroMove);
            CommonBlocker.Block(CommonBlocks.InGameInput);
            ClaimRoomOpenReward(sceneId);
            EventManager.TriggerEvent(EventList.ScreenHide);
            inProcessForward = true;
        }
        
        internal void ClaimRoomOpenReward(int sceneId)
        {
            var levelMan = Level.LevelManager.Instance;
            var room = levelMan.GetRoomDataBySceneId(sceneId);
            // The key is distinct per biome, level and room position. For example, biome 1 and
            // level 2 give "P::biom-1level-2-pos-" followed by the room position.
            var infoStr = $"biom-{levelMan.CurBiom}level-{levelMan.CurLevel}-pos-{room.Pos}";
            
            var stateS = $"P::{infoStr}";
            var cons = new BaseCondition(StorageType.Prefs, stateS, 0);
            // The condition is tested before the reward writes 1 under the same key, so the test
            // sees the value stored before this visit.
            if (cons.Test())
                EventManager.TriggerEvent(EventList.NewRoomOpened);
            var rew = new BaseReward(StorageType.Prefs, stateS, 1);
            rew.Claim();
        }

        private void OnSceneLoaded()
        {
            if (inProcessForward)
            {
                EventManager.TriggerEvent(EventList.ScreenShow);
                EventManager.TriggerEvent(EventList.UpdateShadow);
            }
        }

        private void OnScreenShowed()
        {
            if (inProcessForward)
            {
                // The flag is cleared before the action event fires, so later show events do not
                // repeat it.
                inProcessForward = false;
                EventManager.TriggerEvent(actionEvent);
            }

            if (inProcessBackward)
            {
                CommonBlocker.Unblock(CommonBlocks.InGameInput);
                CommonBlocker.Unblock(CommonBlocks.HeroMove);
                inProcessBackward = false;
                // Input is unblocked before the callback runs, so the callback sees the hero free
                // to move.
                _callback?.Invoke();
            }
        }

        private void OnScreenHided()
        {
            if (inProcessForward)
            {
                otherSceneCamera.SetActive(true);
                scenesManager.LoadAdditionalRoomScene(sceneId);
            }

            if (inProcessBackward)
            {
                otherSceneCamera.SetActive(false);
                scenesManager.UnloadAdditionalScene();
            }
            // The shadow is refreshed on every hide, whether or not a transition is in progress.
            EventManager.TriggerEvent(EventList.UpdateShadow);
        }

        private void ReturnSceneBack()
        {
            // Repeated return requests are ignored while one is running.
            if (inProcessBackward) return;
            inProcessBackward = true;
            EventManager.TriggerEvent(EventList.ScreenHide);

            // The show is triggered on a fixed half-second timer rather than by a scene event. Its
            // arrival in OnScreenShowed finishes the return.
            Utils.SetTimeOut(() =>
            {
                EventManager.TriggerEvent(EventList.ScreenShow);
            }, .5f);
        }
    }
}
