/*
 * Beam attacker that starts with a point effect and passes its serialized material to every beam
 * effect.
 */
using LordAmbermaze.Damage;
using UnityEngine;

namespace LordAmbermaze.Attackers
{
    public class BeamAttackerEye : BeamAttacker
    {
        [SerializeField] private Material material;
        
        protected override bool initPoint { get { return true; } }

	    protected override Material GetMaterial()
        {
            return material;
        }
    }
}
