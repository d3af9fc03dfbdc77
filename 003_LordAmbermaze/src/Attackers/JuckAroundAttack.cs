/*
 * An OctopusAttacker variant that strikes a fixed set of twelve cell offsets around itself inside
 * a teleport-out and teleport-in animation.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.CellHighlight;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.Projectiles;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class JuckAroundAttack : OctopusAttacker
    {
        protected override void Awake()
        {
            // base.Awake runs first, so the offsets assigned next replace whatever the base sets.
            base.Awake();
            _attackCells = new[]
            {
                new Vector2(-1, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(2, 0),
                new Vector2(2, -1), new Vector2(1, -2), new Vector2(0, -2), new Vector2(-1, -1),
                new Vector2(2, -2), new Vector2(-1, -2), new Vector2(-1, +1), new Vector2(2, +1),
            };
        }

        /// <summary>
        /// attackDirection is ignored. Fight stays blocked until teleport_out finishes, and the
        /// unblock, AttackMoment, the callback and teleport_in all run in that completion callback,
        /// in that order.
        /// </summary>
        public override void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            _blocker.Block(Blocks.Fight);
            SetHighlight(false);
            _animManager.Play(AnimTypes.teleport_out, () =>
            {
                _blocker.Unblock(Blocks.Fight);
                AttackMoment();
                onAttackMoment?.Invoke();
                _animManager.Play((AnimTypes.teleport_in), null);
            });

        }
    }
}
