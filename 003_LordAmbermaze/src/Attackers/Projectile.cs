using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Projectiles
{
    /// <summary>
    /// A pooled projectile that flies as a unit of the room: a move is its monster's move, and
    /// taking it from the pool wakes its activation events.
    /// </summary>
    public class Projectile : PooledProjectile, IProjectile
    {
        public void MakeMove()
        {
            GetComponent<IMonster>()?.MakeMove();
        }

        public void OnActivated()
        {
            foreach (var activateEvent in GetComponentsInChildren<IHaveOnActivateEvent>())
            {
                activateEvent.OnActivateEvent();
            }
        }
    }
}
