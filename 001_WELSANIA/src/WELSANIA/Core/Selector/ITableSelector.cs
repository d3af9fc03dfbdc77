/*
 * Grid selection contracts: a selector with a flat id and X/Y ids, moved by EMoveDirection, plus
 * an input hook.
 */
namespace WELSANIA.Core.Selector
{
    public interface ITableSelector
    {
        int SelectedId { get; }
        int SelectedXId { get; }
        int SelectedYId { get; }  

        int MoveDirection(EMoveDirection direction);
        void Refresh();
    }

    public interface ITableSelectorInput
    {
        void CustomUpdate();
    }
}
