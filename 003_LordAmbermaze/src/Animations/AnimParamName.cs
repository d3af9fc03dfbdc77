using UnityEngine;

namespace LordAmbermaze.Animations
{
    /// <summary>
    /// static class for storing animation parameter's names with naming specifications
    /// </summary>
    public static class AnimParamName
    {
        /// <summary>
        /// Parameter names must match the animator controller exactly; rename both together.
        /// </summary>
        public static string Agro => "agro";
        public static string Blocked => "blocked";
        public static string Error => "error";
        public static string Wide => "wide";
    }
}
