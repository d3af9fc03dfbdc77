namespace LordAmbermaze.UI.Skills
{
    /// <summary>
    /// Highlight of a selectable element.
    /// </summary>
    public interface ISelection
    {
        void Select();
        void Deselect();
    }
}
