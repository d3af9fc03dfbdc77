/*
 * Hazard tile that damages a Player or Enemy standing on it at the end of a turn. It tracks tagged
 * colliders inside its trigger and listens for TurnFinished while enabled. It hits the tile's
 * character collider only when the same collider was also there at the previous turn end, so a
 * character is spared on the turn it arrives. A hidden tile starts inactive until Show runs, and
 * CustomDestroy removes it with an explosion.
 */
using System.Collections.Generic;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Damage;
using LordAmbermaze.Effects;
using LordAmbermaze.TurnableObjects;
using UnityEngine;
using UnityEngine.Events;
using WELSANIA.Core;

namespace LordAmbermaze.Environment
{
    public class LavaTile : MonoBehaviour, ITurnableObject
    {
        private enum AnimStage
        {
            Idle = 0,
            Trembling,
            Falling
        }
        /// <summary>
        /// Rebuilt on each read. Subclasses override it to change the amount or damage type.
        /// </summary>
        protected virtual DamageDetails _damageDetails => new DamageDetails(1, Group.Neutral, DamageType.Lava);
        /// <summary>
        /// When set, Init deactivates the tile, so it neither listens for turns nor detects
        /// colliders until shown.
        /// </summary>
        [SerializeField] private bool hidden;
        
        /// <summary>
        /// Only colliders tagged Player or Enemy are added. This set just signals that someone is
        /// inside the trigger.
        /// </summary>
        protected HashSet<Collider2D> _collidersSet = new HashSet<Collider2D>();
        protected IBattleManager _battleManager;

        /// <summary>
        /// Character collider seen on this tile at the last TurnFinished, used to require two
        /// consecutive turns.
        /// </summary>
        private IBattleCollider _prevBattleCollider;
        private Animator _anim;

        /// <summary>
        /// The subscription follows the enabled state, so hidden or destroyed tiles deal no damage.
        /// </summary>
        private void OnEnable()
        {
            EventManager.StartListening(EventList.TurnFinished, DoDamage);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.TurnFinished, DoDamage);
        }

        private void OnTriggerEnter2D(Collider2D collider)
        {
            if (collider.CompareTag("Player") || collider.CompareTag("Enemy"))
            {
                _collidersSet.Add(collider);
            }
        }

        private void OnTriggerExit2D(Collider2D collider)
        {
            if (_collidersSet.Contains(collider))
            {
                _collidersSet.Remove(collider);
            }
        }
        
        /// <summary>
        /// Turn events arriving before this call are ignored, because DoDamage checks
        /// _battleManager.
        /// </summary>
        public void Init(IBattleManager battleManager)
        {
            _battleManager = battleManager;
            _anim = transform.GetComponent<Animator>();
            _anim.SetBool("hidden", hidden);
            if (hidden)
            {
                gameObject.SetActive(false);
            }
            
        }

        /// <summary>
        /// Lava takes no turns of its own, so the turn-object hooks are empty.
        /// </summary>
        public void MakeMove()
        {
        }

        protected virtual void DoDamage()
        {
            if (_battleManager == null)
                return;

            IBattleCollider battleCollider = _battleManager.BattleGround.GetTileCharCollider(transform.position);
            // Example: a character steps on at turn N, prev differs, so there is no hit and prev
            // is stored. If it is still there at turn N+1, it takes 1 lava damage. When both
            // values are null but the trigger set is not empty, Hit is skipped yet the effect is
            // still spawned.
            if (battleCollider == _prevBattleCollider)
            {
                if (_collidersSet.Count > 0)
                {
                    battleCollider?.Hit(_damageDetails);
                    
                    CreateEffect();
                }
            }

            _prevBattleCollider = battleCollider;
        }

        protected virtual void CreateEffect()
        {
            EffectsManager.Instance.CreateEffect(EffectType.fire_damage, transform.position);
        }

        public void RefreshMoveSteps()
        {
        }
        
        /// <summary>
        /// Activates the tile with the animator restarted in the hidden state, then clears hidden
        /// 0.1 s later, so the reveal plays from hidden.
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);
            _anim.enabled = false;
            _anim.SetBool("hidden", true);
            _anim.enabled = true;
            Utils.SetTimeOut(()=>{ _anim.SetBool("hidden", false); }, .1f);
        }

        public void CustomDestroy()
        {
            EffectsManager.Instance.CreateEffect(EffectType.explosion, transform.position);
            gameObject.SetActive(false);
        }
    }
}
