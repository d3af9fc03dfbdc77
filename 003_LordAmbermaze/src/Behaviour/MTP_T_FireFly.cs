/*
 * Monster trigger behaviour that moves and attacks while idle and switches to the firefly chase
 * once aggroed.
 */
using System;

namespace LordAmbermaze.Behaviour
{
    public class MTP_T_FireFly : MoveToPlayerOnTrigger
    {
        public override Type GetAgroType()
        {
            return typeof(MoveToPlayerBehaviourFireFly);
        }

        public override Type GetCommonType()
        {
            return typeof(MoveAttackBehaviour);
        }
    }
}
