/*
 * Changes the tag of the serialized collider transform to the tag mapped from an AttackTargetType:
 * "Enemy" for Enemy, Tags.Obstacle for Half and "wall" for Wall. A type with no entry leaves the
 * tag unchanged.
 */
using System.Collections.Generic;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Behaviour.BehaviourAttackTarget
{
    public class AttackTarget : MonoBehaviour
    {
        [SerializeField]
        private Transform _colliderTransform;

        private Dictionary<AttackTargetType, string> _targetsDict = new Dictionary<AttackTargetType, string>() {
            {AttackTargetType.Enemy,"Enemy" },
            {AttackTargetType.Half, Tags.Obstacle},
            {AttackTargetType.Wall, "wall"}
        };
        public void ChangeTargetType(AttackTargetType attackTargetType) {
            string targetTag;
            // TryGetValue lets unmapped types fall through without throwing.
            if(_targetsDict.TryGetValue(attackTargetType, out targetTag)) {
                _colliderTransform.tag = targetTag;
            }
        }

    }
}
