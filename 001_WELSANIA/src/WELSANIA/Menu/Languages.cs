/*
 * Menu language choices, with english as 0 and russian as 1 by declaration order.
 */
namespace WELSANIA.Menu
{
    public enum Languages
    {
        english,
        russian
    }
}
