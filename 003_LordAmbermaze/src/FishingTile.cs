/*
 * Interactive tile under a FishingPoint that starts the fishing minigame and drives the player's
 * fishing animations. Awake copies the direction and difficulty from the parent point once. The
 * tile is active only while the BattleManager's IsSave holds and the point's used_id(5) is false.
 * It re-checks this on Start, on RoomCleared and on CatchSomething. Results are sent to the
 * point's HandleResult.
 */
using WELSANIA.Core;
using LordAmbermaze.ActiveTiles;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze
{
    public class FishingTile : MonoBehaviour, IButtonTrigger
    {
        private EMoveDirection fishingDirection;
        public Animator anim;
        private FishingDifficulty difficulty;
        /// <summary>
        /// Null until PlayFinishAnim runs; CatchFish and ForceStopPlayFishingAnim need it to be set
        /// first.
        /// </summary>
        private IAnimManager _lastAnim;
        
        private FishingPoint fishingPoint;
        private BattleManager _battleManager;


        private void Awake()
        {
            fishingPoint = GetComponentInParent<FishingPoint>();
            fishingDirection = fishingPoint.fishingDirection;
            difficulty = fishingPoint.difficulty;
            _battleManager = GetComponentInParent<BattleManager>();
        }
        
        private void Start()
        {
            RefreshActive();
            // RoomCleared is listened to only when the tile starts inactive; both listeners are
            // removed in OnDisable.
            if(!active)
                EventManager.StartListening(EventList.RoomCleared,RefreshActive);
        }

        private void OnEnable()
        {
            EventManager.StartListening("CatchSomething", RefreshActive);
        }

        private void RefreshActive()
        {
            active = _battleManager.IsSave() && !fishingPoint.used_id(5);
            anim.SetBool("active",active);
        }
        private void OnDisable()
        {
            EventManager.StopListening(EventList.RoomCleared,RefreshActive);
            EventManager.StopListening("CatchSomething", RefreshActive);
        }

        public void OffTrigger()
        {
            anim.ResetTrigger("show");
        }

        public void StopPlayFishingAnim()
        {
        }

        public void ForceStopPlayFishingAnim()
        {
            _lastAnim.Animator.SetTrigger("stop_fishing");
        }

        /// <summary>
        /// Finds the animated character on this tile's position, fires the fishing and poklev
        /// triggers, and turns the character toward the water.
        /// </summary>
        public void PlayFinishAnim()
        {
            var playerManager = GameMaster.BattleGround.CheckComponent<IHaveAnim>(transform.position);
            _lastAnim = playerManager.GetAnimManager();
            _lastAnim.Animator.SetTrigger("fishing");
            _lastAnim.Animator.SetTrigger("poklev");
            _lastAnim.Turn(Utils.DirectionToVector(fishingPoint.fishingDirection));
        }
        
        private bool active;
        
        public void OnTrigger()
        {
            if (!active)
            {
                return;
            }
            
            // PlayFinishAnim is passed as a callback and is also called right away below.
            Fishing.Instance.StartFishing(difficulty, PlayFinishAnim,StopPlayFishingAnim,fishingPoint.HandleResult);
            anim.SetTrigger("show");

            PlayFinishAnim();
        }

        internal void CatchFish()
        {
            _lastAnim.Animator.SetTrigger("fish_catch");
        }
    }
}
