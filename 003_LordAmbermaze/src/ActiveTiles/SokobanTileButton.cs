/*
 * A TileButton pressed only by Enemy-tagged colliders that carry a ConeCollider; Refresh clears
 * the block, the count and both press states so the button starts over.
 */
using UnityEngine;

namespace LordAmbermaze.ActiveTiles
{
    public class SokobanTileButton : TileButton
    {
        protected override bool IsWatchedColliderType(Collider2D collider) {
            return collider.CompareTag("Enemy") && collider.GetComponent<ConeCollider>();
        }
        public void Refresh() {
            _blocked = false;
            _charactersOn = 0;
            _activated = false;
            _lastActivated = false;
        }
    }
}
