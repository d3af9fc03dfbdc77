/*
 * Plain holder pairing a spawn position with the direction to face.
 */
using WELSANIA.Core;
using UnityEngine;

namespace LordAmbermaze
{
    public class SpawnData
    {
        public Vector2 position;
        public EMoveDirection direction;
    }
}
