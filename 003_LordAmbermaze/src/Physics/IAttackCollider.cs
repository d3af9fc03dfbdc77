using UnityEngine;

namespace LordAmbermaze.Physics
{
    /// <summary>
    /// The collider of a flying attack; Init links it to the attacker and mover under moveTransform.
    /// </summary>
    public interface IAttackCollider
    {
        void Init(Transform moveTransform);
    }
}
