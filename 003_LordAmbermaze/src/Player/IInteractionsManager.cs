using System;
using LordAmbermaze.Interactions;
using UnityEngine;

namespace LordAmbermaze.Player
{
    /// <summary>
    /// Routes the hero's interaction with an interactable to the action for its type. Init comes
    /// first, from the hero.
    /// </summary>
    public interface IInteractionsManager
    {
        void Init(Transform moveTransform);
        void Interact(IInteractable interactable, Action callback);
    }
}
