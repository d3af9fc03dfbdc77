/*
 * Gathers every IBehaviourCondition under this object on Awake and gives each one a reference back
 * to this group. OnAgro then forces every condition still in the list into agro at once.
 * Unregister removes a condition so that later OnAgro calls skip it.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
// ReSharper disable InconsistentNaming
// ReSharper disable UnusedMember.Local

namespace LordAmbermaze.Behaviour
{
    using BehaviourConditions;

    public class AgroGroup : MonoBehaviour, IAgroGroup
    {
        void Awake()
        {
            // This replaces the empty list from the field initializer, so an Unregister call made
            // before Awake changes a list that is then thrown away.
            _behaviourConditions = GetComponentsInChildren<IBehaviourCondition>().ToList();

            foreach (var condition in _behaviourConditions)
            {
                condition.SetAgroGroup(this);
            }
        }

        public void OnAgro()
        {
            foreach (var condition in _behaviourConditions)
            {
                condition.ForceAgro();
            }
        }

        public void Unregister(IBehaviourCondition behaviourCondition)
        {
            _behaviourConditions.Remove(behaviourCondition);
        }

        private List<IBehaviourCondition>  _behaviourConditions = new List<IBehaviourCondition>();
    }
}
