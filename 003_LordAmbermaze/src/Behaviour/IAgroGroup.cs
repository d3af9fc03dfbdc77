/*
 * Declares a group that is told of aggro by OnAgro and that IBehaviourCondition members leave
 * through Unregister.
 */
using LordAmbermaze.Behaviour.BehaviourConditions;

namespace LordAmbermaze.Behaviour
{
    public interface IAgroGroup
    {
        void OnAgro();
        void Unregister(IBehaviourCondition behaviourCondition);
    }
}
