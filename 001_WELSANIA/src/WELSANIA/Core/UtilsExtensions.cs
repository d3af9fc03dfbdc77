using System.Collections.Generic;
using UnityEngine;

namespace WELSANIA.Core
{
    public static class UtilsExtensions
    {
        /// <summary>
        /// Removes a random element from the list and returns it.
        /// </summary>
        public static T RandPop<T>(this List<T> list)
        {
            return Utils.RandPop(list);
        }

        /// <summary>
        /// Shuffles the list in place.
        /// </summary>
        public static void Shuffle<T>(this IList<T> list)
        {
            Utils.Shuffle(list);
        }

        public static Vector2 DirectionToVector(this EMoveDirection direction)
        {
            return Utils.DirectionToVector(direction);
        }

        /// <summary>
        /// Translates the key through KeyMultiLocalization.tr in the given string table.
        /// </summary>
        public static string tr(this string key, string table = "Biom0")
        {
            return KeyMultiLocalization.tr(key, table);
        }
    }
}
