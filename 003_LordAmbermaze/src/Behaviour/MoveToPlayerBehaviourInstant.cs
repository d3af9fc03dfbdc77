namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// Chases the hero like MoveToPlayerBehaviour but strikes at once instead of preparing first.
    /// </summary>
    public class MoveToPlayerBehaviourInstant : MoveToPlayerBehaviour
    {
        protected override void Attack()
        {
            _characterEngine.UrgentAttack();
        }
    }
}
