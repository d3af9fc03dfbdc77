/*
 * TeleportEffect with the same behavior, registered under the teleport2 type.
 */
using LordAmbermaze.Core;

namespace LordAmbermaze.ObjectEffects
{
    public class TeleportEffect2 : TeleportEffect
    {
        public override ObjectEffectType Type => ObjectEffectType.teleport2;
    }
}
