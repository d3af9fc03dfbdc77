/*
 * A spike ball under its own type, adding nothing to SpikeBallBehaviour.
 */
using UnityEngine;

namespace LordAmbermaze.Behaviour
{
    public class SpikeBallBehaviourProjectile : SpikeBallBehaviour
    {
        
    }
}
