/*
 * Attack area made of the eight cells around the attacker, four straight and four diagonal; the
 * same array is returned on every call.
 */
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze.Player.AttackTypes
{
    public class CircularAttack : IAttackRangeType
    {
        private readonly Vector2[] _attackDirection =
        {
            Vector2.right,
            Vector2.left,
            Vector2.up,
            Vector2.down,
            Vector2.one,
            Vector2.one * -1,
            new Vector2(1, -1),
            new Vector2(-1, 1)
        };

        public Vector2[] GetAttackArea()
        {
            return _attackDirection;
        }
    }
}
