/*
 * Directions for moves and rotations; diagonal aliases such as UpLeft equal LeftUp, so both
 * spellings compare equal.
 */
namespace WELSANIA.Core
{
    public enum EMoveDirection
    {
        Left,
        Right,
        Up,
        Down,
        LeftUp,
        LeftDown,
        RightUp,
        RightDown,
        None,
        Clockwise,
        Counterclockwise,
        UpLeft = LeftUp,
        UpRight = RightUp,
        DownLeft = LeftDown,
        DownRight = RightDown,
    }
}
