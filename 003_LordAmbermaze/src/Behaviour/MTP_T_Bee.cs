/*
 * Gives MoveToPlayerOnTrigger AgroBeeBehaviour as its agro behaviour type and MoveAttackBehaviour
 * as its common type.
 */
using System;
// ReSharper disable once InconsistentNaming

namespace LordAmbermaze.Behaviour
{
    public class MTP_T_Bee : MoveToPlayerOnTrigger
    {
        public override Type GetAgroType()
        {
            return typeof(AgroBeeBehaviour);
        }

        public override Type GetCommonType()
        {
            return typeof(MoveAttackBehaviour);
        }
    }
}
