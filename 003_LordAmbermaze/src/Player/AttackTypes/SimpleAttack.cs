/*
 * Attack area of a single cell, the offset (1,0) to the right, returned as one shared array.
 */
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze.Player.AttackTypes
{
    public class SimpleAttack : IAttackRangeType
    {
        private readonly Vector2[] _attackDirection =
        {
            Vector2.right,
        };

        public Vector2[] GetAttackArea()
        {
            return _attackDirection;
        }
    }
}
