/*
 * A checkpoint teleport. It registers with TeleportConnector, saves progress when the player steps
 * on it, and shows an active portal once the room is save. Start waits one frame, resolves the
 * battle manager and the pooled effect, and treats a player already standing on the cell as an
 * entry. OnEnter marks the portal active and calls TrySave, which stores a checkpoint through
 * TeleportSaver. SetPortalState then drives the animators, the loop sound and the TeleportEnter or
 * TeleportExit events.
 */
using System;
using System.Collections;
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Depot;
using LordAmbermaze.Effects;
using LordAmbermaze.Level;
using LordAmbermaze.Player;
using LordAmbermaze.Player.State;
using LordAmbermaze.ScenesManagement;
using UnityEngine;

namespace LordAmbermaze.Teleport
{
    public class TeleportCell : UUID, ITeleportCell
    {
        /// <summary>
        /// The first teleport keeps its portal closed until _activationCondition passes, and it
        /// never claims the LevelTeleports reward that the other teleports claim.
        /// </summary>
        [SerializeField] 
        private bool firstTeleport = false;
        
        private IBattleManager _battleManager;
        
        [SerializeField] 
        private Animator _teleportAnim = default;
        
        [SerializeField] 
        private Animator _teleportEffectAnim = default;

        [SerializeField]
        private Condition _activationCondition = new Condition(CommonCounters.LevelTeleports, 1f);

        private bool _active = false;
        private IPooledEffect _effect;
        private TeleportSaver _saver = new TeleportSaver();

        private bool IsSave => _battleManager.IsSave();

        #region TELEPORT IMPLEMENTATION
        
        internal void TeleportDepature()
        {
            _teleportEffectAnim.SetTrigger("depature");
            SoundManager.PlaySound(SoundType.TeleportDepature);
            _active = false;
            SetPortalState();
        }

        public Vector2 GetPos => transform.localPosition;
        
        internal void TeleportArrival()
        {
            _teleportEffectAnim.SetTrigger("arrival");
        }
        
        #endregion
        private void Awake()
        {
            if (CommonBlocker.IsBlocked(CommonBlocks.LEVEL_LOADING))
                return;
            
            ScenesManagement.TeleportConnector.Instance.RegisterTeleport(this);
        }

        private bool saveAvailable = false;
        
        private IEnumerator Start()
        {
            // OnTriggerEnter2D checks saveAvailable, so no trigger entry can reach OnEnter, which
            // reads _battleManager, before the one-frame wait and the lookups below.
            saveAvailable = false;
            yield return null;
            saveAvailable = true;
            
            _battleManager = GetComponentInParent<IBattleManager>();
            _effect = GetComponentInChildren<IPooledEffect>();
            _teleportAnim.SetBool("visible", IsSave);
            _teleportAnim.enabled = true;

            EventManager.StartListening(EventList.RoomCleared, TrySetPortalState);
            // When the player's current battleground position matches this cell's world position,
            // OnEnter runs at once instead of waiting for a trigger event.
            if (Mathf.Approximately(Vector2.Distance(_battleManager.BattleGround.PlayerCurPos, transform.position), 0f))
            {
                OnEnter();
            }
        }
        

        public void SetPortalState()
        {
            _teleportEffectAnim.SetBool("activate", _active);
            _teleportAnim.SetBool("show", _active);
            _teleportAnim.SetBool("visible", IsSave);

            // While active, the whistling loop plays in the Ambient group; when the portal
            // deactivates, the loop is stopped with a 0.8 argument.
            if (_active)
            {
                SoundManager.PlaySound(SoundType.Teleport);
                SoundManager.PlayLoopSound(SoundType.TeleportWhistling, 1f, 0.8f, SoundGroup.Ambient);
            }
            else
            {
                SoundManager.StopLoopSound(SoundType.TeleportWhistling, 0.8f);
            }
            
            EventManager.TriggerEvent(_active ? EventList.TeleportEnter : EventList.TeleportExit);
        }

        private void OnDisable()
        {
            SoundManager.StopLoopSound(SoundType.TeleportWhistling, 0.8f);
        }

        #region UNITY

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (!collider.tag.Equals("Player")) return;
            
            if (!saveAvailable) return;
            
            OnEnter();
        }

        private void OnEnter()
        {
            // _active is set before the save check, so a later RoomCleared event can open the
            // portal in its active state while the player still stands on it.
            _active = true;
            
            TrySave();
            
            if (!IsSave) return;

            // For the first teleport, this returns until the condition passes, leaving the portal
            // closed even though the checkpoint was saved.
            if (firstTeleport && !Condition.Test(_activationCondition))
            {
                return;
            }
            TrySetPortalState();
        }
        
        public void TrySave(bool force = false)
        {
            if (!IsSave)
                return;
            
            _saver.TrySave(SceneTransitionType.Teleport, () =>
            {
                // The vitality roll and the LevelTeleports reward happen only on the first save
                // under this id, while the pooled effect plays on every save that TeleportSaver
                // lets through.
                if (!used_id())
                {
                    _saver.CheckEffect();
                
                    save_id();
                    if (!firstTeleport)
                    {
                        new Reward(CommonCounters.LevelTeleports).Claim();
                    }
                }

                _effect.Execute();
            }, force, teleport: true);
        }

        private void TrySetPortalState()
        {
            if (!IsSave) return;
            
            SetPortalState();
        }
        
        private void OnTriggerExit2D(Collider2D collider)
        {
            if (!collider.tag.Equals("Player")) return;

            // Unlike TrySetPortalState, leaving the trigger updates the portal without checking
            // IsSave.
            _active = false;
            SetPortalState();
        }

        #endregion
    }
}
