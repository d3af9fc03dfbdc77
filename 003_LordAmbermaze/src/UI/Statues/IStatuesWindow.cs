namespace LordAmbermaze.UI.Statues
{
    /// <summary>
    /// Host of a statue card panel; it knows whether a purchase is waiting for confirmation.
    /// </summary>
    public interface IStatuesWindow
    {
        bool needApprove { get; }

        void NeedApprove(bool needApprove);
    }
}
