/*
 * Provides three resource names as fixed lowercase strings; for example, GoldBar returns gold_bar,
 * not the property name.
 */
namespace WELSANIA.Core
{
    public static class ResType
    {
        public static  string Gold
        {
            get { return "gold"; }
        }

        public static  string Crystal
        {
            get { return "crystal"; }
        }


        public static string GoldBar
        {
            get { return "gold_bar"; }
        }
        
    }
}
