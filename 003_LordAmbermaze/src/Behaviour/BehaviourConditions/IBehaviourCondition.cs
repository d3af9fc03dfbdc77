/*
 * Declares a condition with an Active flag and an OnChangeState event that carries DamageDetails.
 * It is set up with a Transform, joined to an IAgroGroup by SetAgroGroup, and forced by ForceAgro.
 */
using System;
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Behaviour.BehaviourConditions
{
    public interface IBehaviourCondition
    {
        event Action<DamageDetails> OnChangeState;
        bool Active { get; }
        void Init(Transform moveTransform);
        void SetAgroGroup(IAgroGroup agroGroup);
        void ForceAgro();
    }
}
