using AI.A_Star;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// An angry bee flies straight at the hero, diagonals included, and stings at once.
    /// </summary>
    public class AgroBeeBehaviour : MoveToPlayerBehaviour
    {
        protected override void RecalcMoveDirection()
        {
            _moveDirection = _aIManager.GetMoveDirectionToPlayerDiagonal(_moveTransform.position, _obstacleSlots, PathType.Diagonal);
        }

        protected override void Attack()
        {
            _characterEngine.UrgentAttack();
        }
    }
}
