/*
 * Provides four direction names that ButtonWrap uses as keys, each mapping to a threshold on a
 * movement axis.
 */
namespace WELSANIA.Core
{
    public static class Direction
    {
        public static string Left
        {
            get { return "Left"; }
        }

        public static string Right
        {
            get { return "Right"; }
        }

        public static string Up
        {
            get { return "Up"; }
        }

        public static string Down
        {
            get { return "Down"; }
        }
    }
}
