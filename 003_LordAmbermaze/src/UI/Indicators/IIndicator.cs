namespace LordAmbermaze.UI.Indicators
{
    /// <summary>
    /// A one-shot visual feedback, such as a flash or a floating text.
    /// </summary>
    public interface IIndicator
    {
        void Show();
    }
}
