/*
 * Runs a fall or rise between levels as a staged handshake over EventManager. Fall or Rise stores
 * the target cell, sets a CommonBlocker block and plays a departure animation whose callback asks
 * for a screen hide. Once the screen is hidden, LevelManager teleports; SceneLoaded then asks for
 * the screen back, and the finished show lifts the block and raises TeleportFinish.
 * _teleportationProcess and _teleportStage make each handler act only during this component's own
 * transition and only at its expected step.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.ScenesManagement {
    public class FallTransition : MonoBehaviour {
        public static FallTransition Instance;

        bool _teleportationProcess = false;
        Vector2Int _teleportPos;

        /// <summary>
        /// Moves none, then wait_teleport_anim, wait_screen_hide, wait_new_level_loading and back
        /// to none; a screen event that arrives in any other stage is ignored.
        /// </summary>
        TeleportStage _teleportStage = TeleportStage.none;

        void Awake() {
            Instance = this;
        }

        // Start is called before the first frame update
        void Start() {
            EventManager.StartListening(EventList.OnScreenShowed, OnScreenShowed);
            EventManager.StartListening(EventList.OnScreenHided, OnScreenHided);
            EventManager.StartListening(EventList.SceneLoaded, ScreenShow);
        }

        void BeforeFall(Vector2Int teleportPos) {
            _teleportPos = teleportPos;
            _teleportationProcess = true;
            // Fall and Rise both pass through here, so both record Cave as the last transition
            // type.
            GameMaster.LastTransitionType = SceneTransitionType.Cave;
            CommonBlocker.Block(CommonBlocks.SceneTransition);
            EventManager.TriggerEvent(EventList.TeleportStart);
            EventManager.TriggerEvent(EventList.StartRoomTransition);
            _teleportStage = TeleportStage.wait_teleport_anim;
        }

        public void Fall(Vector2Int teleportPos) {
            BeforeFall(teleportPos);
            TeleportConnector.Instance.PlayFallCaveDepature(ScreenHide);
        }

        public void Rise(Vector2Int teleportPos) {
            BeforeFall(teleportPos);
            SoundManager.PlaySound(SoundType.RiseStart);
            TeleportConnector.Instance.PlayRiseCaveDepature(ScreenHide);
        }

        void ScreenHide() {
            _teleportStage = TeleportStage.wait_screen_hide;
            EventManager.TriggerEvent(EventList.ScreenHide);
        }

        void ScreenShow() {
            if (!_teleportationProcess) {
                return;
            }
            EventManager.TriggerEvent(EventList.ScreenShow);
        }

        void OnScreenHided() {
            if (!_teleportationProcess) {
                return;
            }

            if (_teleportStage != TeleportStage.wait_screen_hide) {
                return;
            }
            _teleportStage = TeleportStage.wait_new_level_loading;
            // The stage is advanced before teleporting, so the next ScreenShowed passes its check
            // and completes the transition.
            LevelManager.Instance.InstantTeleport(_teleportPos);
        }
        void OnScreenShowed() {
            if (!_teleportationProcess) {
                return;
            }

            if (_teleportStage != TeleportStage.wait_new_level_loading) {
                return;
            }
            _teleportStage = TeleportStage.none;

            CommonBlocker.Unblock(CommonBlocks.SceneTransition);
            EventManager.TriggerEvent(EventList.TeleportFinish);
            // Cleared last, after the stage reset and unblock, so later SceneLoaded and screen
            // events become no-ops for this component.
            _teleportationProcess = false;
        }
    }
}
