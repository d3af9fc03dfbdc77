/*
 * Gives MoveToPlayerOnTrigger AgroBeetleBehaviour as its agro type and FireflyBehaviour as its
 * common type.
 */
using System;

namespace LordAmbermaze.Behaviour
{
    public class MTP_T_Beetle : MoveToPlayerOnTrigger
    {
        public override Type GetAgroType()
        {
            return typeof(AgroBeetleBehaviour);
        }
        public override Type GetCommonType()
        {
            return typeof(FireflyBehaviour);
        }
    }
}
