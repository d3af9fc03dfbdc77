using System;

namespace LordAmbermaze.Detectors
{
    /// <summary>
    /// Tells its owner when the player comes near and when he leaves.
    /// </summary>
    public interface IDetector
    {
        void Init(Action onEnter, Action onExit);
    }
}
