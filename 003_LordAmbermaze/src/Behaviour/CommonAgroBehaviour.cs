using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    /// <summary>
    /// Base of the aggro modes: the hero-seeking step of MoveToPlayerBehaviour, with the moved
    /// transform under the name the aggro modes read.
    /// </summary>
    public class CommonAgroBehaviour : MoveToPlayerBehaviour
    {
        protected Transform _characterTransform => _moveTransform;
    }
}
