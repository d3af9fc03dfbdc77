using UnityEngine;

namespace LordAmbermaze.Interactions
{
    /// <summary>
    /// An interactable that also needs to know who hits it and from which side.
    /// </summary>
    public interface IDirectedInteractable
    {
        void Activate(Transform moveTransform, Vector2 direction);
    }
}
