namespace WELSANIA.Core.Selector
{
    /// <summary>
    /// listselectormodel is a model for working with a simple list.
    ///
    /// SelectedId is a current selected id
    /// MoveNegative() decreases the id and returns a new id value
    /// MovePositive() increase the id and returns a new id value
    /// ChangeAmount() changes the amount of items in the list
    ///
    /// </summary>
    public interface IListSelector
    {
        void ChangeAmount(int amount);
        /// <summary>
        /// Read-only here. The id changes only through MoveNegative and MovePositive.
        /// </summary>
        int  SelectedId { get; }

        int MoveNegative();
        int MovePositive();

        void Refresh();
    }

    public interface ISelectorInput
    {
        void CustomUpdate();
    }
}
