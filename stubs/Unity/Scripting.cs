// Stand-in for the Unity engine's scripting attributes (UnityEngine.Scripting): Preserve, which only guards code against stripping.
using System;

namespace UnityEngine.Scripting
{
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor |
                    AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface |
                    AttributeTargets.Delegate, Inherited = false)]
    public class PreserveAttribute : Attribute { }
}
