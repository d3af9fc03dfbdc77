/*
 * Runs a floor platform that trembles one turn after a player or enemy steps on it, collapses into
 * a pit on the following turn, and restores after two more turn ends. It subscribes to turn events
 * only when an occupant arms it, an explosion or a hit triggers it, and it drops each subscription
 * as its stage moves on. OnMoveStarted drives Idle→Activated→Falling, and OnMoveFinish drives
 * Falling→Restore→Idle. Trigger callbacks track occupants in a set, and the last one leaving
 * disarms the platform only before it has started trembling.
 */
using System;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using LordAmbermaze.Vulnerability;
using UnityEngine;

namespace LordAmbermaze.Environment
{
    public class FallingPlatform : MonoBehaviour, IExplosive
    {
        /// <summary>
        /// Set when an occupant has armed the turn subscriptions; it is cleared on activation, so
        /// occupants leaving afterwards no longer stop the collapse.
        /// </summary>
        private bool _couldActivated;

        /// <summary>
        /// Number of turn ends the Restore stage lasts before the platform returns.
        /// </summary>
        private const int RestoreTurns = 2;
        private int _turnsToRestore;
        
        private HashSet<Collider2D> _collidersSet = new HashSet<Collider2D>();
        
        private Animator _anim;
    
        private Collider2D _coll;
        
        private Stage _platformStage;

        private IBlocker _blocker;

        private BattleGround _battleGround;
        
        private IVulnerable _vulnerable;

        private SpriteRenderer[] _allSprites;

        private TileData tileData;

        void Start()
        {
            _anim = GetComponent<Animator>();
            _coll = GetComponent<Collider2D>();
            _vulnerable = GetComponent<IVulnerable>();
            _battleGround = GetComponentInParent<BattleGround>();
            _blocker = transform.parent.GetComponent<IBlocker>();
            _allSprites = transform.GetComponentsInChildren<SpriteRenderer>();
        }

        private void StartListening()
        {
            EventManager.StartListening(EventList.TurnFinished, OnMoveStarted);
            EventManager.StartListening(EventList.TurnFinished, OnMoveFinish);
            EventManager.StartListening(EventList.OnRestoreAfterFall, OnMoveStarted);
        }

        private void StopListening()
        {
            EventManager.StopListening(EventList.TurnFinished, OnMoveStarted);
            EventManager.StopListening(EventList.TurnFinished, OnMoveFinish);
            EventManager.StopListening(EventList.OnRestoreAfterFall, OnMoveStarted);
        }

        /// <summary>
        /// Called on turn end or after a fall restore. On Idle it starts trembling; on Activated it
        /// falls. Each branch unsubscribes the event that led into it, so each stage runs once.
        /// </summary>
        private void OnMoveStarted()
        {
            if (_platformStage == Stage.Activated)
            {
                _anim.SetInteger("stage", (int)AnimStage.Falling);
                SoundManager.PlaySound(SoundType.eye_tooth_attack);
                _platformStage = Stage.Falling;
                EventManager.StopListening(EventList.TurnFinished, OnMoveStarted);

                // Lets the sprites show outside the sprite mask while the platform is falling.
                foreach (var sprite in _allSprites)
                {
                    sprite.maskInteraction = SpriteMaskInteraction.VisibleOutsideMask;
                }

                // The Pit tag and the temporary obstacle make the cell a pit until Restore undoes
                // both.
                _coll.tag = Tags.Pit;
                _battleGround.AddTempObstacle(SlotType.Pit, transform.position);
                
            }
            else if(_platformStage == Stage.Idle)
            {
                _couldActivated = false;
                _platformStage = Stage.Activated;
                _anim.SetInteger("stage", (int)AnimStage.Trembling);
                EventManager.StopListening(EventList.OnRestoreAfterFall, OnMoveStarted);
            }
            
        }

        /// <summary>
        /// On Falling it enters Restore with a count of 2. Each later turn end counts down (2→1→0),
        /// and the platform restores at 0.
        /// </summary>
        private void OnMoveFinish()
        {
            if (_platformStage == Stage.Falling)
            {
                _platformStage = Stage.Restore;
                _turnsToRestore = RestoreTurns;

                var effector = _battleGround.CheckComponent<ICellEffector>(transform.position);
                effector?.ForceEffect("Pit");

                // Returns so the same call does not also count down.
                return;
            }
            else if (_platformStage == Stage.Restore)
            {
                _turnsToRestore--;

                if (_turnsToRestore <= 0)
                {
                    Restore();
                }
            }
        }

        /// <summary>
        /// Returns the platform to Idle and drops the last turn subscription; a new occupant must
        /// arm it again.
        /// </summary>
        private void Restore()
        {
            _platformStage = Stage.Idle;
            _anim.SetInteger("stage", (int)AnimStage.Idle);
            _coll.tag = Tags.Untagged;
            _battleGround.RemoveTempObstacle(SlotType.Pit, transform.position);

            foreach (var sprite in _allSprites)
            {
                sprite.maskInteraction = SpriteMaskInteraction.None;
            }

            EventManager.StopListening(EventList.TurnFinished, OnMoveFinish);
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (_collidersSet.Contains(collider))
            {
                return;
            }

            // Only players and enemies on an idle platform count, and never while MoveCubes is
            // blocked.
            if (_platformStage == Stage.Idle && 
                (collider.CompareTag(Tags.Player) ||
                collider.CompareTag(Tags.Enemy)) && !CommonBlocker.IsBlocked(CommonBlocks.MoveCubes))
            {
                _collidersSet.Add(collider);

                // player don't trigger platform if he has this effect
                if (collider.CompareTag(Tags.Player) && (GameMaster.PlayerSystem.ActiveEffectsManager.HaveEffect(ActiveEffectType.IgnoreFallPlatforms)))
                {
                    // The player is still recorded, so later Stay calls stop at the duplicate
                    // check, and this occupant cannot arm the platform until it leaves and
                    // re-enters.
                    return;
                }

                if (!_couldActivated)
                {
                    StartListening();
                    _couldActivated = true;
                }
            }

            
        }

        private void OnTriggerStay2D(Collider2D collider)
        {
            if ((_platformStage == Stage.Idle) && 
                (collider.CompareTag(Tags.Player) ||
                collider.CompareTag(Tags.Enemy)) && !CommonBlocker.IsBlocked(CommonBlocks.MoveCubes))
            {
                // Arms an occupant whose enter event was missed; colliders already recorded are
                // ignored inside OnTriggerEnter2D.
                if (!_couldActivated)
                {
                    OnTriggerEnter2D(collider);
                }
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if (_collidersSet.Contains(collider))
            {
                _collidersSet.Remove(collider);
                
                // Disarms only while still armed, so a platform that is already trembling keeps
                // going.
                if (_couldActivated && _collidersSet.Count == 0)
                {
                    _couldActivated = false;

                    StopListening();
                }
            }
        }

        private void WaitForMoveFinished()
        {
            StartListening();
        }

        /// <summary>
        /// Explosion entry point: an idle platform subscribes if needed and starts trembling at
        /// once.
        /// </summary>
        public void Execute()
        {
            if (_platformStage != Stage.Idle)
                return;
            if (!_couldActivated)
                StartListening();
            OnMoveStarted();
        }

        /// <summary>
        /// Hits that IsVulnerable rejects do nothing. An idle platform starts trembling at once,
        /// and a trembling one falls at once.
        /// </summary>
        public void Hit(Damage.DamageDetails damageDetails)
        {
            if (!_vulnerable.IsVulnerable(damageDetails)) 
                return;
            
            if (_platformStage == Stage.Idle)
            {
                StartListening();
                OnMoveStarted();
                return;
            }
            else if (_platformStage == Stage.Activated)
            {
                OnMoveStarted();
                return;
            }
            
        }

        /// <summary>
        /// Cast to int for the animator's "stage" parameter: Idle 0, Trembling 1, Falling 2.
        /// </summary>
        private enum AnimStage
        {
            Idle,
            Trembling,
            Falling
        }

        private enum Stage
        {
            Idle,
            Activated,
            Falling,
            Restore
        }
    }
}
