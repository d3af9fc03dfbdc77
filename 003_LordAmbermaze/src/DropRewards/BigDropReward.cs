/*
 * Spills the inherited _drops list around the object in the same twelve-point ring used for big
 * chests. The drops are tagged DropSource.none.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class BigDropReward : MultiDropReward
    {
        private Vector2[] _dropDirections = new Vector2[]
        {
            new Vector2(-1.5f, -1.5f),
            new Vector2(-1.5f, -0.5f),
            new Vector2(-1.5f, 0.5f),
            new Vector2(-1.5f, 1.5f),
            new Vector2(1.5f, -1.5f),
            new Vector2(1.5f, -0.5f),
            new Vector2(1.5f, 0.5f),
            new Vector2(1.5f, 1.5f),
            new Vector2(-0.5f, 1.5f),
            new Vector2(0.5f, 1.5f),
            new Vector2(-0.5f, -1.5f),
            new Vector2(0.5f, -1.5f)
        };
        
        public override void CreateReward()
        {
            // An empty list spawns nothing, and no DropsManager call is made.
            if (_drops.Length == 0) return;
            
            DropsManager.Instance.CreateDrops(_drops,transform.position, _dropDirections, DropSource.none);
        }
    }
}
