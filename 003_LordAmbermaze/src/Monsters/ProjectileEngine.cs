/*
 * A character engine that does nothing when added to the battleground or moved.
 */
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    public class ProjectileEngine : CharacterEngine
    {
        public override void AddToBattleGround(Vector2 direction)
        {
        }
        
        public override void OnChangePosition()
        {
        }
    }
}
