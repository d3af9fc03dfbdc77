using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
    /// <summary>
    /// Something the hero kicks or pokes from a neighbouring cell.
    /// </summary>
    public interface IInteractable
    {
        InteractibleType InteractType { get; }
        Vector2 Pos { get; }
        bool Available { get; }
        void Activate();
    }
}
