/*
 * Spawns one pooled effect of the configured type at every given position, all turned by the same
 * Euler rotation, through the shared effects manager.
 */
using System.Collections.Generic;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.Effects
{
    public class BeamEffect : MonoBehaviour
    {
        [SerializeField]
        private EffectType effectType;


        public void Execute(IEnumerable<Vector2> firePositions, Vector3 rotation)
        {
            foreach (var pos in firePositions)
            {
                EffectsManager.Instance.CreateEffect(effectType, pos, rotation: rotation);
            }
        }
    }
}
