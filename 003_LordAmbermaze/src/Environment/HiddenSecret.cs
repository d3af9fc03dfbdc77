/*
 * Reveals a hidden area when the player steps onto this trigger: the player arms it, and the next
 * turn end or fall restore opens it. Opening fades every sprite under hideTransform and the
 * tilemap's alpha to zero over one second with DOTween, then deactivates this object. The player
 * leaving before that turn event unsubscribes again. A hit opens it at once.
 */
using System;
using System.Collections.Generic;
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Vulnerability;
using UnityEngine;
using UnityEngine.Tilemaps;

namespace LordAmbermaze.Environment
{
    public class HiddenSecret : MonoBehaviour
    {
        [SerializeField]
        Transform hideTransform;
        [SerializeField]
        Tilemap tilemap;

        /// <summary>
        /// True while the player has armed the turn subscriptions; cleared when the secret opens or
        /// the last tracked player leaves.
        /// </summary>
        private bool _couldActivated;

        private const int RestoreTurns = 2;
        private int _turnsToRestore;
        
        private HashSet<Collider2D> _collidersSet = new HashSet<Collider2D>();
        
        private Animator _anim;
    
        private Collider2D _coll;
        
        private Stage _platformStage;

        private IBlocker _blocker;
        
        private IVulnerable _vulnerable;

        void Start()
        {
            _anim = GetComponent<Animator>();
            _coll = GetComponent<Collider2D>();
            _vulnerable = GetComponent<IVulnerable>();
            _blocker = transform.parent.GetComponent<IBlocker>();
        }

        private void StartListening()
        {
            EventManager.StartListening(EventList.TurnFinished, OnMoveStarted);
            EventManager.StartListening(EventList.OnRestoreAfterFall, OnMoveStarted);
        }

        private void StopListening()
        {
            EventManager.StopListening(EventList.TurnFinished, OnMoveStarted);
            EventManager.StopListening(EventList.OnRestoreAfterFall, OnMoveStarted);
        }

        /// <summary>
        /// Runs once: it unsubscribes and marks the secret Activated before fading, so later turn
        /// events and triggers leave it alone.
        /// </summary>
        private void OnMoveStarted()
        {
            _couldActivated = false;
            StopListening();
            _platformStage = Stage.Activated;

            OpenSecret();
        }

        private void OpenSecret()
        {
            float duration = 1f;
            
            //hide tile stuff
            SpriteRenderer[] spriteRenderers = hideTransform.GetComponentsInChildren<SpriteRenderer>();
            for (int i = 0; i < spriteRenderers.Length; i++)
            {
                spriteRenderers[i].DOFade(0, duration);
            }

            Color prev = tilemap.color;
            // Tweens only the alpha and keeps the tilemap's original RGB; deactivation waits for
            // the tween to finish, not for the sprite fades.
            DOTween.To(() => tilemap.color, x => tilemap.color = x, new Color(prev.r, prev.g, prev.b, 0), duration).OnComplete(() => 
                                                         {
                                                                 gameObject.SetActive(false);
                                                         });
        }


        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (_collidersSet.Contains(collider))
            {
                return;
            }

            // Only the player arms the secret, only while Idle, and never while MoveCubes is
            // blocked.
            if (_platformStage == Stage.Idle && 
                collider.CompareTag(Tags.Player) &&
                !CommonBlocker.IsBlocked(CommonBlocks.MoveCubes))
            {
                _collidersSet.Add(collider);
                
                if (!_couldActivated)
                {
                    StartListening();
                    _couldActivated = true;
                }
            }
        }

        private void OnTriggerStay2D(Collider2D collider)
        {
            // Re-runs enter for a player whose enter event was missed; once armed, the
            // _couldActivated check skips it.
            if ((_platformStage == Stage.Idle) && 
                collider.CompareTag(Tags.Player) &&
                !CommonBlocker.IsBlocked(CommonBlocks.MoveCubes) &&
                !_couldActivated)
            {
                OnTriggerEnter2D(collider);
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if (_collidersSet.Contains(collider))
            {
                _collidersSet.Remove(collider);
                
                // Unsubscribes when the last recorded player leaves before the secret opens.
                if (_couldActivated && _collidersSet.Count == 0)
                {
                    _couldActivated = false;

                    StopListening();
                }
            }
        }

        /// <summary>
        /// Marks the secret Activated and plays the trembling animation without fading; the
        /// triggers then ignore the player, and only Hit calls OnMoveStarted from this stage.
        /// </summary>
        public void Execute()
        {
            if (_platformStage != Stage.Idle)
                return;
            _platformStage = Stage.Activated;
            _anim.SetInteger("stage", (int)AnimStage.Trembling);
        }

        /// <summary>
        /// Rejected hits do nothing. In both accepted branches OnMoveStarted opens the secret at
        /// once; in the Idle branch it also immediately undoes the subscription StartListening
        /// adds.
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
        /// Cast to int for the animator's "stage" parameter; only Trembling is used here.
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
