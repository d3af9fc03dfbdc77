/*
 * Drives several child beam attackers as one attacker. Init switches on each configured beam
 * object, initialises its BeamAttacker with the same battle manager and move transform, and keeps
 * it in a list. The Vector2 Attack only plays the sound and the attack animation while holding the
 * Attack block, and ActivateEffect later fires every beam at once. Preparation, push and clear
 * calls are passed on to each beam in list order. Init must run first, because the list, the
 * blocker and the animator are only filled there.
 */
using System;
using System.Collections.Generic;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class MultiBeamAttacker : MonoBehaviour, IAttacker, IPrepareAttack, IPrepareAttackPushable, IClearable
    {
        [SerializeField]
        private GameObject[] _attackersObjs;

        /// <summary>
        /// Filled only by Init, so before Init every forwarding method loops over nothing.
        /// </summary>
        private List<BeamAttacker> _attackers = new List<BeamAttacker>();
        
        private IAnimManager _animManager;
        private IBlocker _blocker;
        /// <summary>
        /// True from the Block in Attack until the animation callback runs, so OnDisable knows
        /// whether this object still holds the Attack block.
        /// </summary>
        private bool _blocked;
        
        public void Attack(Action onAttackMoment = null)
        {
        }

        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            // The animator is looked up under the move transform, not under this attacker's own
            // object.
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _blocker = battleManager.Blocker;
            foreach (var attackersObj in _attackersObjs)
            {
                attackersObj.SetActive(true);
                var attacker = attackersObj.GetComponent<BeamAttacker>();
                attacker.Init(battleManager, moveTransform);
                _attackers.Add(attacker);
            }
        }

        public void Attack(IBattleCollider charCollider)
        {
        }

        private void OnDisable()
        {
            // Unblocks only when the animation callback has not already done it, keeping each
            // Block matched by exactly one Unblock.
            if (_blocked)
            {
                _blocker.Unblock(Blocks.Attack);
            }
            foreach (var attackersObj in _attackersObjs)
            {
                // Goes through the serialized objects rather than _attackers, so each beam is
                // cleared even if Init never filled the list.
                attackersObj.GetComponent<BeamAttacker>().Clear();
            }
        }

        public virtual void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            SoundManager.PlaySound(SoundType.attack_cactus);
            _blocker.Block(Blocks.Attack);
            _blocked = true;
            // The Attack block is held for as long as the animation runs; the flag is reset before
            // the unblock and before the caller's callback.
            _animManager.Play(AnimTypes.attack, () =>
            {
                _blocked = false;
                _blocker.Unblock(Blocks.Attack);
                onAttackMoment?.Invoke();
            });
        }

        public void ActivateEffect()
        {
            foreach (var attacker in _attackers)
            {
                // Each beam is fired with a zero direction vector.
                attacker.Attack(Vector2.zero);
            }
        }

        public void PrepareAttack()
        {
            foreach (var attacker in _attackers)
            {
                attacker.PrepareAttack();
            }
        }

        public void HideAttackZones()
        {
            foreach (var attacker in _attackers)
            {
                attacker.SetHighlight(false, Vector2.zero);
            }
        }
        
        public void OnWillPush(Vector2 pushVector)
        {
            foreach (IPrepareAttackPushable attacker in _attackers)
            {
                // The null-conditional call skips null entries.
                attacker?.OnWillPush(pushVector);
            }
        }
		
        public void ClearCells()
        {
            foreach (IPrepareAttackPushable attacker in _attackers)
            {
                attacker?.ClearCells();
            }
        }
		
        public void OnWillUnpush()
        {
            foreach (IPrepareAttackPushable attacker in _attackers)
            {
                attacker?.OnWillUnpush();
            }
        }
		
        public void OnPush()
        {
            foreach (IPrepareAttackPushable attacker in _attackers)
            {
                attacker?.OnPush();
            }
        }

        public void Clear()
        {
            foreach (IClearable attacker in _attackers)
            {
                attacker?.Clear();
            }
        }
    }
}
