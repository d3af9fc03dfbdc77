namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// An aggro flower leaves its spawning and goes for the hero, preparing each strike a turn
    /// ahead.
    /// </summary>
    public class AgroFlowerBehaviour : MoveToPlayerBehaviour
    {
    }
}
