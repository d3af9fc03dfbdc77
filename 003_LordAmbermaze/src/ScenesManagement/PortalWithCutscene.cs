/*
 * Sends the player through a gate to a neighbouring location, with an optional cutscene hook. On
 * player entry while Main is unblocked, it marks itself used and waits for the next TurnFinished
 * event. If a transition is already under way, it stops there. Otherwise it blocks Main and
 * ScriptedMove, optionally saves, and has SceneTransition walk the player to the location end.
 * After the walk, a passing condition invokes the serialized event instead of changing location.
 * The public ChangeLocation releases both blocks and starts the gate transition by delta.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.Player.State;
using LordAmbermaze.Teleport;
using UnityEngine;
using UnityEngine.Events;

namespace LordAmbermaze.ScenesManagement
{
    public class PortalWithCutscene : MonoBehaviour
    {
        /// <summary>
        /// This offset is handed to GateTransition to pick the neighbouring location.
        /// </summary>
        [SerializeField] private Vector2Int delta;
        [SerializeField] private bool _autoSave;
        [SerializeField] UnityEvent _event;
        [SerializeField] BaseCondition _condition;

        private TeleportSaver _saver = new();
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
                // The flag is set before waiting, so a second entry during the same turn does not
                // subscribe again.
                _used = true;

                EventManager.StartListening(EventList.TurnFinished, WaitForEndOfATurn);
            }
        }

        void WaitForEndOfATurn()
        {
            // The handler unsubscribes first, so it runs once per entry.
            EventManager.StopListening(EventList.TurnFinished, WaitForEndOfATurn);
            if (CommonBlocker.IsBlocked(CommonBlocks.Transition))
            {
                // Returning here leaves _used true, so the portal stays inert for the rest of its
                // life.
                return;
            }
            CommonBlocker.Block(CommonBlocks.Main);
            CommonBlocker.Block(CommonBlocks.ScriptedMove);

            PrepareChangeLocation();
        }

        private void PrepareChangeLocation()
        {
            if (_autoSave)
            {
                _saver.TrySave(SceneTransitionType.Move);
            }

            _sceneTransition.WalkToLocationEnd(OnWalkToEnd);
        }

        private void OnWalkToEnd()
        {
            // When the condition passes, Main and ScriptedMove stay blocked until ChangeLocation
            // is called.
            if (_condition.Test())
            {
                _event?.Invoke();
            }
            else
            {
                ChangeLocation();
            }
        }

        public void ChangeLocation()
        {
            CommonBlocker.Unblock(CommonBlocks.ScriptedMove);
            CommonBlocker.Unblock(CommonBlocks.Main);
            GameMaster.LastTransitionType = SceneTransitionType.Move;
            LevelManager.Instance.GateTransition(delta);
        }
    }
}
