/*
 * A contract for components whose size can be set from a Vector2.
 */
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    public interface IChangeSize
    {
        void ChangeSize(Vector2 size);
    }
}
