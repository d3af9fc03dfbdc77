using WELSANIA.Core;

namespace LordAmbermaze.Player.InputMode
{
    /// <summary>
    /// Decides whether a direction axis counts as a press in this frame.
    /// </summary>
    public interface IInputMode
    {
        bool HandleDirection(float axis, bool positive, EMoveDirection eMoveDirection);
    }
}
