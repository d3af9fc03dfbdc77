/*
 * Checks whether an Animator has a parameter with the given name by a linear, case-sensitive scan
 * of its parameters.
 */
using UnityEngine;

namespace WELSANIA.Core
{
    public static class Extensions
    {
        public static bool ContainsParam(this Animator _Anim, string _ParamName)
        {
            foreach (AnimatorControllerParameter param in _Anim.parameters)
            {
                if (param.name == _ParamName) return true;
            }
            return false;
        }
    }
}
