namespace LordAmbermaze.TurnableObjects.Spikes
{
    /// <summary>
    /// The look of a spike trap in its three states.
    /// </summary>
    public interface ISpikesGraphics
    {
        void Init();
        void Prepare();
        void Attack();
        void Wait();
    }
}
