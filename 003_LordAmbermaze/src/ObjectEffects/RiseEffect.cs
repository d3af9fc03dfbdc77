/*
 * Reuses FallEffect under the rise type, with Vector3.up as its move vector.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.ObjectEffects
{
    public class RiseEffect : FallEffect
    {
        public override ObjectEffectType Type => ObjectEffectType.rise;
        
        protected override Vector3 moveVector => Vector3.up;
        
    }
}
