/*
 * Gives MoveToPlayerOnTrigger MoveFromPlayerBehaviour as its agro type and
 * MoveAttackBehaviourHighlighted as its common type.
 */
using System;
using LordAmbermaze.Core;

namespace LordAmbermaze.Behaviour
{
    public class MoveFromPlayerOnTrigger : MoveToPlayerOnTrigger
    {
        public override Type GetAgroType()
        {
            return typeof(MoveFromPlayerBehaviour);
        }

        public override Type GetCommonType()
        {
            return typeof(MoveAttackBehaviourHighlighted);
        }
    }
}
