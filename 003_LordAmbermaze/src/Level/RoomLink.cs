namespace LordAmbermaze.Level
{
    /// <summary>
    /// An exit of a room to its neighbour on the level grid.
    /// </summary>
    public enum RoomLink
    {
        Left,
        Right,
        Up,
        Down
    }
}
