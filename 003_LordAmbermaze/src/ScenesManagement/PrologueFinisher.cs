/*
 * Ends the prologue. On player entry while Main is unblocked, it records the prologue result time
 * and waits for the Move block to lift. It then blocks Main, plays the gate sound and walks the
 * player into the dungeon, after which the level finish stats screen opens. The public
 * StartTransition swaps the Main block for a Transition block, hides the screen, waits one second
 * and asks LevelManager to finish the prologue.
 */
using WELSANIA.Core;
using System.Collections;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player.State;
using UnityEngine;
using LordAmbermaze.UI.Level;

namespace LordAmbermaze.ScenesManagement
{
    public class PrologueFinisher : MonoBehaviour
    {
        /// <summary>
        /// This direction is passed to WalkToLevelDungeon for the exit walk.
        /// </summary>
        [SerializeField] private Vector2Int _moveDirection;

        private SceneTransition _sceneTransition;
        private bool _used;
        private IBlocker _blocker;

        void Start()
        {
            _sceneTransition = transform.root.GetComponentInChildren<SceneTransition>();
            _blocker = _sceneTransition.gameObject.GetComponent<IBlocker>();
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
            // This runs on every qualifying entry, because _used is set only once the move has
            // finished.
            GameMaster.SetPrologueResultTime();
            _blocker.StartListeningUnblock(Blocks.Move, PrepareChangeLocation);
        }

        private void PrepareChangeLocation()
        {
            _used = true;
            CommonBlocker.Block(CommonBlocks.Main);
            SoundManager.PlaySound(SoundType.Other_17_Gate);
            _sceneTransition.WalkToLevelDungeon(_moveDirection, OnWalkFinish);
        }

        private void OnWalkFinish()
        {
            LevelFinishStat.OpenS(ShowTopPlayers);
        }

        private void ShowTopPlayers()
        {
        }

        public void StartTransition()
        {
            StartCoroutine(TransitionProcess());
        }

        IEnumerator TransitionProcess()
        {
            CommonBlocker.Unblock(CommonBlocks.Main);
            // Transition replaces Main, so gameplay input stays held while the screen hides.
            CommonBlocker.Block(CommonBlocks.Transition);

            EventManager.TriggerEvent(EventList.ScreenHide);
            // The type is set before the delay, so it is in place when FinishPrologue runs.
            GameMaster.LastTransitionType = SceneTransitionType.UndergroundPass;
            yield return new WaitForSeconds(1);
            CommonBlocker.Unblock(CommonBlocks.Transition);
            LevelManager.Instance.FinishPrologue();
        }
    }
}
