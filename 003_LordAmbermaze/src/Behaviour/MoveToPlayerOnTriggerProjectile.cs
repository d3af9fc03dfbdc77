/*
 * Gives MoveToPlayerOnTrigger MoveToPlayerBehaviourProjectile as its agro type and
 * MoveAttackBehaviour as its common type. After each state change it plays the AgroParticle effect
 * when the condition is active.
 */
using System;
using LordAmbermaze.Behaviour.BehaviourConditions;
using LordAmbermaze.Damage;

namespace LordAmbermaze.Behaviour
{
    public class MoveToPlayerOnTriggerProjectile : MoveToPlayerOnTrigger
    {
        public override Type GetAgroType()
        {
            return typeof(MoveToPlayerBehaviourProjectile);
        }

        public override Type GetCommonType()
        {
            return typeof(MoveAttackBehaviour);
        }

        protected override void OnChangeState(DamageDetails damageDetails)
        {
            base.OnChangeState(damageDetails);
            // This is read after the base call, so it sees any change made by base.OnChangeState.
            var act = _iBehaviourCondition.Active;

            var agroParticle = transform.GetComponent<AgroParticle>();
            if (act)
            {
                agroParticle?.MakeAgro();
            }
        }
    }
}
