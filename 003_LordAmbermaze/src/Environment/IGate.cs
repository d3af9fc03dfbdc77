namespace LordAmbermaze.Environment
{
    public interface IGate
    {
        void Init();
        void OnLockOpen();
        void GateOpenChange(bool active);
    }
}
