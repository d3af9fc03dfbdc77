namespace AI.A_Star
{
    /// <summary>
    /// How AIManager searches a way: Plus steps to the four neighbours, Diagonal to all eight.
    /// Manual is Plus that, between equally short ways, goes along the longer gap to the target
    /// first; connectionHighPriority is Plus that goes through cells held by monsters, to wait on
    /// them rather than walk around.
    /// </summary>
    public enum PathType
    {
        Plus,
        Diagonal,
        Manual,
        connectionHighPriority
    }
}
