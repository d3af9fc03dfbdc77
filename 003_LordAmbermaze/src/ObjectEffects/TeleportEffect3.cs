/*
 * TeleportEffect with the same behavior, registered under the teleport3 type.
 */
using LordAmbermaze.Core;

namespace LordAmbermaze.ObjectEffects
{
    public class TeleportEffect3: TeleportEffect
    {
        public override ObjectEffectType Type => ObjectEffectType.teleport3;
    }
}
