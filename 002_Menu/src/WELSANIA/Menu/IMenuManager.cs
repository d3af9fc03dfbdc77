/*
 * Declares the contracts for menu items, for a settings menu manager that exposes its current
 * items and a change notification, and for a handler of per-frame item input.
 */
namespace WELSANIA.Menu
{
    public interface IMenuItem
    {
        public void HandleInput();
        public void Activate();
        public int Id { get; }
        public void OnSelected();
        public void OnDeselected();
    }


    public interface ISettingsMenuManager
    {
        public void refresh_items();
        public void OnChange();

        SettingsMenuItem[] Items { get; }
    }

    public interface ISettingsItemHandler
    {
        public void HandleInput();
    }
}
