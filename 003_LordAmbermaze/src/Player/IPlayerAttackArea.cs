using System.Collections.Generic;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Player
{
    /// <summary>
    /// The cells the hero's melee attack reaches in a direction.
    /// </summary>
    public interface IPlayerAttackArea
    {
        IEnumerable<IBattleCollider> GetAttackedColliders(Vector2 attackDirection);
    }
}
