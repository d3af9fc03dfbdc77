namespace LordAmbermaze.UI.Toggles {
    /// <summary>
    /// An on/off visual state.
    /// </summary>
    public interface IToggle {
        void Set(bool selected);
    }
}
