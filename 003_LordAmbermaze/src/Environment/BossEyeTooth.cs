/*
 * Runs a boss tooth hazard on one grid cell, advanced one step per turn by the TurnFinished event.
 * While something occupies the cell, the tooth moves from idle to prepared, falls to open a pit on
 * the next turn, restores, and then returns to idle. The prepared stage always leads to a fall,
 * even if the cell has emptied. Trigger callbacks record who is on the cell and set
 * _couldActivated, which gates the other steps. A separate turn budget sets the animator's hide
 * flag once it runs out, and OnHide reports back to the manager.
 */
using System;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze;
using LordAmbermaze.Battle;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Environment;
using UnityEngine;

namespace LordAmbermaze.Environment
{
    public class BossEyeTooth : MonoBehaviour
    {
        /// <summary>
        /// True from the first tracked occupant until the last one leaves; the Idle, Falling and
        /// Restore steps only advance while it is set.
        /// </summary>
        private bool _couldActivated;
        
        /// <summary>
        /// Occupants currently on the cell; each collider is counted once, and the tooth counts as
        /// empty when the set is empty.
        /// </summary>
        private HashSet<Collider2D> _collidersSet = new HashSet<Collider2D>();
        
        [SerializeField] private Animator _anim;
    
        private Collider2D _coll;
        
        /// <summary>
        /// Starts as Idle, the enum default; each stage method sets it to the stage the next turn
        /// end should act on.
        /// </summary>
        private Stage _prevPlatformStage;
        /// <summary>
        /// Turns left before the hide animation; Init replaces this default, and it is ignored when
        /// limitedLifeTime is false.
        /// </summary>
        private int lifeTurnsLeft = 27;
        private bool limitedLifeTime = true;

        private BattleGround _battleGround;
        
        private BossEyeBehaviour manager;

        private void Start()
        {
            _coll = GetComponent<Collider2D>();
            _battleGround = GetComponentInParent<BattleGround>();

            // The vectors must match exactly: a tooth that spawns on the player's planned cell
            // prepares at once, so it strikes at the next turn end.
            if(_battleGround.PlayerNextPos == (Vector2)transform.position)
            {
                Prepare();
            }
        }

        /// <summary>
        /// Must run before OnHide, which calls back into the manager stored here.
        /// </summary>
        public void Init(BossEyeBehaviour manager, int lifeTurnsLeft, bool limitedLifeTime = true)
        {
            this.manager = manager;
            this.lifeTurnsLeft = lifeTurnsLeft;
            this.limitedLifeTime = limitedLifeTime;
        }

        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, OnTurnFinish);
            EventManager.StartListening(EventList.OnRestoreAfterFall, OnRestoreAfterFall);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, OnTurnFinish);
            EventManager.StopListening(EventList.OnRestoreAfterFall, OnRestoreAfterFall);
        }

        /// <summary>
        /// Re-runs a turn step after a fall restore, but only while the cell is occupied.
        /// </summary>
        private void OnRestoreAfterFall()
        {
            if(_couldActivated)
            {
                OnTurnFinish();
            }
        }

        /// <summary>
        /// With Init(…, 2): the first two turn ends count down to 0, and from the third on the hide
        /// flag is set on every turn. A full cycle with an occupant runs
        /// Idle→Activated→Falling→Restore→Idle over four turn ends.
        /// </summary>
        private void OnTurnFinish()
        {
            if(limitedLifeTime)
            {
                if (lifeTurnsLeft > 0)
                {
                    lifeTurnsLeft--;
                }
                else
                {
                    _anim.SetBool("hide", true);
                }
            }

            // The fall is not gated by occupancy: a prepared tooth always strikes.
            if (_prevPlatformStage == Stage.Activated)
            {
                Fall();
            }
            else if (_couldActivated)
            {
                if (_prevPlatformStage == Stage.Idle)
                {
                    Prepare();
                }
                else if (_prevPlatformStage == Stage.Falling)
                {
                    Restore();
                }
                else if (_prevPlatformStage == Stage.Restore)
                {
                    MakeIdle();
                }
            }
        }

        /// <summary>
        /// Plays a dust puff and removes the tooth without telling the manager, unlike OnHide.
        /// </summary>
        public void ForceDestroy()
        {
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.dust_puff, transform.position);
            Destroy(gameObject);
        }

        /// <summary>
        /// Notifies the manager first so it can stop tracking this tooth, then destroys it.
        /// </summary>
        public void OnHide()
        {
            manager.ToothDestroyed(this);
            Destroy(gameObject);
        }

        /// <summary>
        /// Forces a pit effect on the cell and registers a temporary pit obstacle, so movement
        /// treats the cell as a pit until MakeIdle removes it.
        /// </summary>
        private void Fall()
        {
            _anim.SetInteger("stage", (int)AnimStage.Attack);
            SoundManager.PlaySound(SoundType.eye_tooth_attack);
            _prevPlatformStage = Stage.Falling;

            var effector = _battleGround.CheckComponent<ICellEffector>(transform.position);
            effector?.ForceEffect("Pit");

            _battleGround.AddTempObstacle(SlotType.Pit, transform.position);
        }

        /// <summary>
        /// Re-applies the pit effect for the restore turn; the temporary obstacle stays in place.
        /// </summary>
        private void Restore()
        {
            _prevPlatformStage = Stage.Restore;

            var effector = _battleGround.CheckComponent<ICellEffector>(transform.position);
            effector?.ForceEffect("Pit");
        }

        private void DoPrepareSignal()
        {
            var tileCollider = _battleGround.GetTileCharCollider(transform.position);
            tileCollider?.PrepareHit();
        }

        /// <summary>
        /// The tile collider gets its warning before the stage becomes Activated, so the next turn
        /// end triggers Fall.
        /// </summary>
        private void Prepare()
        {
            DoPrepareSignal();

            _prevPlatformStage = Stage.Activated;
            _anim.SetInteger("stage", (int)AnimStage.Prepared);
        }

        /// <summary>
        /// Ends the cycle: it clears the collider tag and removes the pit obstacle added in Fall.
        /// </summary>
        private void MakeIdle()
        {
            _prevPlatformStage = Stage.Idle;
            _anim.SetInteger("stage", (int)AnimStage.Idle);
            _coll.tag = Tags.Untagged;
            _battleGround.RemoveTempObstacle(SlotType.Pit, transform.position);
        }

        /// <summary>
        /// Ignores colliders it already holds and any tag other than Player, Enemy or Obstacle.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (_collidersSet.Contains(collider))
            {
                return;
            }

            if (collider.CompareTag(Tags.Player) ||
                collider.CompareTag(Tags.Enemy) ||
                collider.CompareTag(Tags.Obstacle))
            {
                _collidersSet.Add(collider);

                if (!_couldActivated)
                {
                    // For the first occupant, any stage except Activated is reset to Idle, so a
                    // pending strike from Start is kept.
                    if (_prevPlatformStage != Stage.Activated)
                    {
                        _prevPlatformStage = Stage.Idle;
                    }
                    
                    _couldActivated = true;

                    // An obstacle landing on a live tooth advances the tooth one step at once, and
                    // any IDisarm on the obstacle's parents is disarmed.
                    if(collider.CompareTag(Tags.Obstacle) && lifeTurnsLeft > 0)
                    {
                        OnTurnFinish();
                        collider.transform.GetComponentInParent<IDisarm>()?.Disarm();
                    }
                }
            }
        }

        private void OnTriggerStay2D(Collider2D collider)
        {
            // Because of how the conditions are grouped, Player or Enemy count only while Idle,
            // while Obstacle counts in any stage unless MoveCubes is blocked.
            if ((_prevPlatformStage == Stage.Idle) && 
                (collider.CompareTag(Tags.Player) ||
                collider.CompareTag(Tags.Enemy)) ||
                (collider.CompareTag(Tags.Obstacle) && !CommonBlocker.IsBlocked(CommonBlocks.MoveCubes)))
                
            {
                // Catches occupants whose enter event was missed; they are registered and the
                // tooth prepares immediately.
                if (!_couldActivated)
                {
                    OnTriggerEnter2D(collider);
                    Prepare();
                }
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if (_collidersSet.Contains(collider))
            {
                _collidersSet.Remove(collider);
                
                // Only the last tracked occupant leaving disarms the tooth.
                if (_collidersSet.Count == 0)
                {
                    _couldActivated = false;
                }
            }
        }

        /// <summary>
        /// Cast to int for the animator's "stage" parameter: Idle 0, Prepared 1, Attack 2.
        /// </summary>
        private enum AnimStage
        {
            Idle,
            Prepared,
            Attack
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
