/*
 * Replaces the projectile hit response: instead of attacking, a collision runs the one registered
 * callback, stops the mover and writes a log line.
 */
using System;
using LordAmbermaze.Core;

namespace LordAmbermaze.Physics
{
    public class ProjectileSpikeBallCollider : ProjectileCollider
    {
        private Action _callback;

        public void RegisterCallback(Action callback)
        {
            _callback = callback;
        }
        public override void Collide(IBattleCollider collider = null)
        {
            _callback?.Invoke();
            _mover.Stop();
            WELSANIA.Core.Utils.Log("IN WALL");
        }
    }
}
