/*
 * Animation variant bound to the attack type and the AnimName.Attack state.
 */
using LordAmbermaze.Core;

namespace LordAmbermaze.Animations
{
    public class Attack : Animation
    {
        public override AnimTypes AnimType => AnimTypes.attack;
        public override string animName => AnimName.Attack;
    }
}
