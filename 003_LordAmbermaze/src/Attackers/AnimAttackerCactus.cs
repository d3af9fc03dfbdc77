/*
 * Drives a melee area attack. Attack blocks further attacks, turns the animation toward the given
 * direction and collects whoever stands on a fixed row of tiles below the attacker. When the
 * attack animation reports its hit moment, it plays a sound, damages and pushes those targets,
 * lifts the block and runs the caller's callback. Targets are picked when Attack is called, not
 * when the animation lands.
 */
using WELSANIA.Core;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using LordAmbermaze.Animations;
using LordAmbermaze.Damage;
using LordAmbermaze.Behaviour;
using LordAmbermaze.Player;

namespace LordAmbermaze.Attackers
{
    public class AnimAttackerCactus : MonoBehaviour, IAttacker
    {
        private IAnimManager _animManager;
        private IBodyTiles _bodyTiles;
        private IBlocker _blocker;
        private iTween.EaseType easeType = iTween.EaseType.easeOutQuad;
        private IBattleManager _battleManager;
        private Transform _moveTransform;
        private Action _onAttackMoment;
        private DamageDetails _damageDetails;

        /// <summary>
        /// These are offsets from the attacker's position: a row three tiles below, spanning x-2 to
        /// x+3. At position (5,10) the checked tiles are (3,7) through (8,7). They do not rotate
        /// with the attack direction.
        /// </summary>
        private List<Vector2> attackCells = new List<Vector2>() { new Vector2(-2, -3), new Vector2(-1, -3), new Vector2(0, -3), new Vector2(1, -3), new Vector2(2, -3), new Vector2(3, -3) };

        public void Init(IBattleManager battleManager, Transform moveTransform)
        {
            _moveTransform = moveTransform;
            _animManager = moveTransform.GetComponentInChildren<IAnimManager>();
            _battleManager = battleManager;
            _blocker = battleManager.Blocker;
            _bodyTiles = transform.parent.GetComponentInChildren<IBodyTiles>();
            // One point of common damage, attributed to the enemy group.
            _damageDetails = new DamageDetails(1, Group.Enemy, DamageType.Common, null, null, null);
        }

        public void Attack(IBattleCollider charCollider)
        {
        }

        public void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            // The Attack block stays on until the animation callback releases it, so it depends on
            // the animation invoking that callback.
            _blocker.Block(Blocks.Attack);
            var opponentCollider = GetAttackedColliders(attackDirection);

            _animManager.SetDirection(attackDirection);

            _animManager.Play(AnimTypes.attack, () =>
            {
                SoundManager.PlaySound(SoundType.Music01);

                DoDamage(opponentCollider);
                _blocker.Unblock(Blocks.Attack);
                onAttackMoment?.Invoke();
            });
        }

        private IEnumerable<IBattleCollider> GetAttackedColliders(Vector2 attackDirection)
        {
            // A set is used so that a collider found on several of the cells is hit only once.
            HashSet<IBattleCollider> attackedColliders = new HashSet<IBattleCollider>();

            foreach (Vector2 cell in attackCells)
            {
                IBattleCollider attackedCollider = _battleManager.BattleGround.GetTileCharCollider(cell + (Vector2)_moveTransform.position);
                if (attackedCollider != null)
                    attackedColliders.Add(attackedCollider);
            }
            return attackedColliders;
        }

        private void DoDamage(IEnumerable<IBattleCollider> attackedColliders)
        {
            foreach (IBattleCollider attackedCollider in attackedColliders)
            {
                attackedCollider?.Hit(_damageDetails);
                {
                    var prevPos = attackedCollider.BattleTransform.position;
                    // Only the main character is pushed, one tile down. If its position is
                    // unchanged after the push, the push was blocked, and the MTP_T_Cactus parent
                    // of this attacker is sent away.
                    if (attackedCollider.BattleTransform.GetComponentInParent<MainCharacter>() != null)
                        attackedCollider.Push(Vector2Int.down, () =>
                        {
                            if (Mathf.Approximately(Vector2.Distance(prevPos, attackedCollider.BattleTransform.position), 0))
                                GetComponentInParent<MTP_T_Cactus>().SendAway();
                        });
                }
            }
        }
    }
}
