/*
 * Reuses OneTimeEffect's trigger-then-free behaviour unchanged under a separate component type.
 */
using UnityEngine;

namespace LordAmbermaze.Effects
{
    public class SimpleAnimEffect : OneTimeEffect
    {
    }
}
