/*
 * Resizing the collider comes before InitTiles, so the tiles are rebuilt from the new size.
 */
using LordAmbermaze.InteractableSlots;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    public class DynamicColliderBodyTile : ColliderBodyTile, IChangeSize
    {
        public void ChangeSize(Vector2 size)
        {
            _collider.size = size;
            InitTiles();
        }
    }
}
