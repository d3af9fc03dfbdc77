/*
 * Teleports the player out of a merchant level. A player who enters the trigger while Main is
 * unblocked first waits for the current move to end. A chain of callbacks then runs in order: the
 * teleport departure, the level stats screen, a one-second screen hide and finally the level load.
 * The Transition block is held from the start of the teleport until just before the next level
 * config is requested.
 */
using WELSANIA.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player.State;
using LordAmbermaze.Core;
using LordAmbermaze.UI.Level;
using System;
using System.Collections;
using LordAmbermaze.Stats;
using UnityEngine;

namespace LordAmbermaze.ScenesManagement
{
    public class MerchantLevelPortal : MonoBehaviour
    {
        /// <summary>
        /// These three values are passed unchanged to LoadLevelConfig when the location changes.
        /// </summary>
        [SerializeField] private Vector2Int _pos;
        [SerializeField] private int _nextLevelId;
        [SerializeField] private int _nextBiomId = -1;

        [SerializeField] GameObject _blockerObject;

        [SerializeField] private LevelStatConfig _levelStatConfig;

        /// <summary>
        /// This is set only once the teleport actually starts, not on trigger entry.
        /// </summary>
        private bool _used;
        private IBlocker _blocker;

        void Start()
        {
            // The blocker is read from the assigned blocker object, not from this portal.
            _blocker = _blockerObject.GetComponent<IBlocker>();
        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            if (_used is false && collider.CompareTag("Player") && CommonBlocker.IsBlocked(CommonBlocks.Main) is false)
            {
                WaitForMoveFinished();
            }
        }

        private void WaitForMoveFinished()
        {
            // The transition is deferred until the blocker reports Move released, so the teleport
            // starts after the player's current step.
            _blocker.StartListeningUnblock(Blocks.Move, StartTransition);
        }

        public void StartTransition()
        {
            _used = true;
            GameMaster.LastTransitionType = SceneTransitionType.Teleport;
            CommonBlocker.Block(CommonBlocks.Transition);
            SoundManager.PlaySound(SoundType.Other_27_Teleport1);
            EventManager.TriggerEvent(EventList.StartRoomTransition);
            MerchantTeleportAnim.Instance.Play();
            // When the departure animation ends, it hands control to ShowLevelStat, which
            // continues the chain.
            TeleportConnector.Instance.PlayTeleportDepature(ShowLevelStat);
        }



        IEnumerator HideScreen(Action callback)
        {
            EventManager.TriggerEvent(EventList.ScreenHide);
            // The hide effect gets one second before the callback runs.
            yield return new WaitForSeconds(1f);
            callback?.Invoke();
        }

        void ChangeLocation()
        {
            EventManager.TriggerEvent(EventList.ForceUnloadPrevScene);
            // Transition is released before loading, so the next level does not start with it
            // blocked.
            CommonBlocker.Unblock(CommonBlocks.Transition);
            LevelManager.Instance.LoadLevelConfig(_pos, _nextLevelId, _nextBiomId);
        }

        private void ShowLevelStat()
        {
            LevelFinishStat.OpenS(AfterAnimationEnd, _levelStatConfig);
        }

        private void AfterAnimationEnd()
        {
            StartCoroutine(HideScreen(ChangeLocation));
        }
    }
}
