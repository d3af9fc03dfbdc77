namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// The big flower's aggro mode: the same chase as AgroFlowerBehaviour for a body of several
    /// cells, which the tile checker tests as a whole.
    /// </summary>
    public class BossAgroFlowerBehaviour : AgroFlowerBehaviour
    {
    }
}
