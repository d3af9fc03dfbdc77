/*
 * Moves toward the player along a path from the AI manager that gives connections high priority.
 * It travels by jumping instead of walking and prepares attacks without a callback.
 */
using AI.A_Star;
using JetBrains.Annotations;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour {

    [UsedImplicitly]
    public class SpiderJumpBehaviour : MoveToPlayerBehaviour
    {
        public override Vector2 Direction => MoveVector;

        protected override void RecalcMoveDirection()
        {
            // Recomputed from the current transform position and the obstacle slots on every call.
            _moveDirection = _aIManager.GetMoveDirectionToPlayer(_moveTransform.position, _obstacleSlots, PathType.connectionHighPriority);
        }

        protected override void Move()
        {
            _animManager.Play(AnimTypes.move);
            _characterEngine.Jump(null, false);
        }

        protected override void Attack()
        {
            _characterEngine.PrepareAttack(null, false);
        }
    }
}
