/*
 * Attack area of three cells in the column to the right: offsets (1,0), (1,1) and (1,-1), returned
 * as one shared array.
 */
using LordAmbermaze.Player;
using UnityEngine;

namespace LordAmbermaze.Player.AttackTypes
{
    public class WideAttack : IAttackRangeType
    {
        private readonly Vector2[] _attackDirection =
        {
            Vector2.right,
            Vector2.one,
            new Vector2(1,-1),
        };

        public Vector2[] GetAttackArea()
        {
            return _attackDirection;
        }
    }
}
