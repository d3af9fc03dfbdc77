using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    /// <summary>
    /// Shared drop logic for every object of one drop source; it keeps its state across them.
    /// </summary>
    public interface ICentralizedDropHandler
    {
        DropSource DropSource { get; }
        void Drop(Vector2 position, Vector2[] customDirections);
    }
}
