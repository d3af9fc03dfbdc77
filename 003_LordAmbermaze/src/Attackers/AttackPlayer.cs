/*
 * Simple attacker that ignores the given direction and aims at the player's next position. An
 * attacker at (1,2) with the player heading to (3,2) passes on the unnormalized direction (2,0).
 */
using System;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class AttackPlayer : SimpleAttacker
    {
        BattleGround battleGround;

        public override void Attack(Vector2 attackDirection, Action onAttackMoment = null)
        {
            var pos = GameMaster.BattleGround.PlayerNextPos;
            var direction = pos-(Vector2)_moveTransform.position;
            
            base.Attack(direction,onAttackMoment);
        }
    }
}
