/*
 * Attack area of two cells in a line to the right, offsets (1,0) and (2,0), returned as one shared
 * array.
 */
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze.Player.AttackTypes
{
    public class LongAttack : IAttackRangeType
    {
        private readonly Vector2[] _attackDirection =
        {
            Vector2.right,
            Vector2.right * 2,
        };

        public Vector2[] GetAttackArea()
        {
            return _attackDirection;
        }
    }

}
