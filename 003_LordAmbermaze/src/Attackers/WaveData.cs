/*
 * Plain holder for a wave's start cell and step direction, plus a length that defaults to six and
 * is not set by the constructor.
 */
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class WaveData
    {
        public Vector2 startPos;
        public Vector2 moveDirection;
        public int length = 6;

        public WaveData(Vector2 startPos, Vector2 moveDirection)
        {
            this.startPos = startPos;
            this.moveDirection = moveDirection;
        }
    }
}
