/*
 * A melee attacker that strikes the cell straight ahead and both diagonal cells beside it. Targets
 * are found before the attack animation plays. Damage, pushes and effects are applied when the
 * animation finishes. A damage block is held from the start of the attack until the end of that
 * callback.
 */
using WELSANIA.Core;
using System;
using System.Collections.Generic;
using UnityEngine;
using LordAmbermaze.Animations;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;

namespace LordAmbermaze.Attackers
{
    public class CatterpillarAnimAttacker : AnimAttacker
    {
        [SerializeField] private EffectType effectType = EffectType.stink;

        /// <summary>
        /// Maps each cardinal direction to its three-cell fan, e.g. down gives (0,-1), (-1,-1) and
        /// (1,-1).
        /// </summary>
        Dictionary<Vector2Int, Vector2[]> attackDict = new()
        {
            { Vector2Int.down, new[] { Vector2.down, Vector2.down + Vector2.left, Vector2.down + Vector2.right } },
            { Vector2Int.up, new[] { Vector2.up, Vector2.up + Vector2.left, Vector2.up + Vector2.right } },
            { Vector2Int.left, new[] { Vector2.left, Vector2.left + Vector2.up, Vector2.left + Vector2.down } },
            { Vector2Int.right, new[] { Vector2.right, Vector2.right + Vector2.up, Vector2.right + Vector2.down } },
        };

        public override void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            _blocker.Block(Blocks.damage);
            // Only the four unit cardinal directions, after ToInt2, are keys here.
            if (attackDict.TryGetValue(attackDirection.ToInt2(), out var directions))
            {
                List<IBattleCollider> colliders = new();
                List<Vector2> emptyDirections = new();
                List<Vector2> attackedDirections = new();

                // Cells are split into those holding a collider and empty ones, so each group gets
                // its own effect later.
                foreach (var direction in directions)
                {
                    var collider = GetAttackedCollider(direction);
                    if (collider != null)
                    {
                        colliders.Add(collider);
                        attackedDirections.Add(direction);
                    }
                    else
                    {
                        emptyDirections.Add(direction);
                    }
                }

                _animManager.SetDirection(attackDirection);
                _isAttacking = true;
                SoundManager.PlaySound(SoundType.SPIDER_ATTACK, 0f, true, 0);
                _animManager.Play(AnimTypes.attack, () =>
                {
                    _isAttacking = false;
                    foreach (var collider in colliders)
                    {
                        DoDamage(collider);

                        // Only a collider within 0.3 units of the player's next position is
                        // pushed, in the attack direction.
                        if (Vector2.Distance(collider.BattleTransform.position, _battleManager.BattleGround.PlayerNextPos) < 0.3f)
                            collider.Push(attackDirection.ToInt2());
                    }

                    foreach (var direction in emptyDirections)
                    {
                        EffectsManager.Instance.CreateEffect(EffectType.acid_empty, direction +
                                                                (Vector2)transform.position);
                    }

                    foreach (var direction in attackedDirections)
                    {
                        EffectsManager.Instance.CreateEffect(EffectType.acid, direction +
                                                                (Vector2)transform.position);
                    }

                    // The damage block is released and onAttackMoment is called only after all
                    // damage and effects are done.
                    _blocker.Unblock(Blocks.damage);

                    onAttackMoment?.Invoke();
                });
            }
        }
    }
}
