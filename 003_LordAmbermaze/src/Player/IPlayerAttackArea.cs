using System.Collections.Generic;
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Player
{
    /// <summary>
    /// The cells the hero's melee attack reaches in a direction. Init comes first, from the hero.
    /// </summary>
    public interface IPlayerAttackArea
    {
        void Init(IBattleManager battleManager, Transform transform);
        IEnumerable<IBattleCollider> GetAttackedColliders(Vector2 attackDirection);
    }
}
