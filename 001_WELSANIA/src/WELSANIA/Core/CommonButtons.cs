/*
 * Exposes four fixed button-name strings as read-only properties, each returning the same literal
 * as its own name.
 */
namespace WELSANIA.Core
{

    public static class CommonButtons
    {
        public static string Use
        {
            get { return "Use"; }
        }

        public static string Jump
        {
            get { return "Jump"; }
        }

        public static string Back
        {
            get { return "Back"; }
        }

        public static string Exit
        {
            get { return "Exit"; }
        }
    }
}
