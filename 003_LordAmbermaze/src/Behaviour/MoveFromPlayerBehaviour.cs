/*
 * Reuses all of MoveToPlayerBehaviour except the direction step, which here asks AIManager for a
 * direction away from the player.
 */
using UnityEngine;
// ReSharper disable InconsistentNaming

namespace LordAmbermaze.Behaviour
{
    public class MoveFromPlayerBehaviour : MoveToPlayerBehaviour
    {
        protected override void RecalcMoveDirection()
        {
            _moveDirection = _aIManager.GetMoveDirectionFromPlayer(_moveTransform.position, _obstacleSlots);
        }
    }
}
