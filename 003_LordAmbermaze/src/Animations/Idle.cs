/*
 * Animation variant bound to the idle type and the AnimName.Idle state.
 */
using LordAmbermaze.Core;

namespace LordAmbermaze.Animations
{
    public class Idle : Animation
    {
        public override AnimTypes AnimType => AnimTypes.idle;
        public override string animName => AnimName.Idle;
    }
}
