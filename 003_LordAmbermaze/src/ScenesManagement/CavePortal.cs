/*
 * Turns a cave cell into an exit to another location once the battle manager reports the room as
 * save. Start finds the battle manager, blocker and animator in the hierarchy, shows or hides the
 * portal, and tags it as an entrance or a wall; it repeats that check on every RoomCleared event.
 * When the player enters the trigger, the portal waits for the blocker to release CELL_MOVE_DONE.
 * It then marks itself used, writes its exit id and its own id to GameMaster and, unless the
 * player is dead, starts a fall or rise transition to _teleportPos.
 */
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LordAmbermaze.ScenesManagement
{
    public class CavePortal : MonoBehaviour, ICaveCell
    {
        /// <summary>
        /// True sends the player through FallTransition.Fall, false through FallTransition.Rise.
        /// </summary>
        public bool fall = true;
        public int exitToId = 1;
        public int Id = 1;
        
        public Vector2Int _exitDirection;
        
        [SerializeField]
        public Vector2Int _teleportPos;
        
        private IBattleManager _battleManager;
        private bool _used;

        private IBlocker _blocker;

        #region CAVE CELL INTERFACE IMPLEMENTATION

        public Vector2 GetPos => transform.localPosition;
        public Vector2Int ExitDirection => _exitDirection;
        
        
        public int GetId => Id;

        #endregion
        
        private Animator _anim;
        private bool IsSave => _battleManager.IsSave();
        
        private void Start()
        {
            _battleManager = GetComponentInParent<IBattleManager>();
            _blocker = transform.GetComponentInParent<IBlocker>();
            _anim = GetComponentInChildren<Animator>();
            _anim.SetBool("visible", IsSave);
            UpdateTag();
            _anim.enabled = true;

            EventManager.StartListening(EventList.RoomCleared, TrySetState);
        }

        
        private void UpdateTag()
        {
            transform.tag = IsSave ? Tags.Entrance : "wall";
        }

        private void TrySetState()
        {
            // This only ever switches the portal on; a RoomCleared event while the room is not
            // save leaves the portal as it is.
            if (!IsSave) return;
            
            UpdateTag();
            _anim.SetBool("visible", IsSave);
        }
        
        #region UNITY
        
        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (_used || !collider.CompareTag("Player") || CommonBlocker.IsBlocked(CommonBlocks.REGION_CHANGED)) return;

            WaitForMoveFinished();
        }
        
        #endregion
        private void WaitForMoveFinished()
        {
            _blocker.StartListeningUnblock(Blocks.CELL_MOVE_DONE, PrepareChangeLocation);
        }

        private void PrepareChangeLocation()
        {
            _used = true;

            GameMaster.exitToId = exitToId;
            GameMaster.exitFromId = Id;
            
            if (GameMaster.Dead)
                return;
            
            if (fall)
            {
                FallTransition.Instance.Fall(_teleportPos);
                return;
            }
            FallTransition.Instance.Rise(_teleportPos);
        }
    }
}
