using System;
using LordAmbermaze.Core;
using LordAmbermaze.Interactions;
using UnityEngine;

namespace LordAmbermaze.Player
{
    /// <summary>
    /// How the hero handles one kind of interactable (kick, poke ...).
    /// </summary>
    public interface IInteractionAction
    {
        InteractibleType InteractType { get; }
        void Init(Transform moveTransform);
        void Interact(IInteractable interactable, Action callback);
    }
}
