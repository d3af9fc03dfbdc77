using LordAmbermaze.Interactions;

namespace LordAmbermaze.Environment
{
    /// <summary>
    /// A gate that a lock opens.
    /// </summary>
    public interface IGate
    {
        void Init();
        void SetLock(DoorLock doorLock);
        void OnLockOpen();
        void GateOpenChange(bool active);
    }
}
