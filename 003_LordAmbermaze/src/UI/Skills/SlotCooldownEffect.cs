/*
 * Implements the pooled effect interface for a skill slot with empty Execute and Init, and a
 * GetObj that is never assigned.
 */
using UnityEngine;
using LordAmbermaze.Effects;

namespace LordAmbermaze.UI.Skills
{
    public class SlotCooldownEffect : MonoBehaviour, IPooledEffect
    {
        public GameObject GetObj { get; }

        public void Execute(Material material)
        {
        }

        public void Init(IEffectPool effectPool)
        {
        }
    }
}
