/*
 * Names the four settings pages with fixed values 0 to 3, matching select_page's integer overload.
 */
namespace WELSANIA.Menu
{
    [System.Serializable]
    public enum SettingsPages
    {
        settings = 0,
        audio = 1,
        video = 2,
        controls = 3
    }
}
