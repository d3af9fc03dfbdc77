/*
 * A component whose ForceSetup picks between a random-empty-slot routine and a fixed one, using
 * the inspector flag randomEmptySlot. The skill and slot ids are also set in the inspector.
 */
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    public class SkillForceSetup : MonoBehaviour
    {
        [SerializeField] private int _skillId;
        [SerializeField] private int _slotId;
        [SerializeField] private bool randomEmptySlot;
        
        public void ForceSetup()
        {
            if (randomEmptySlot)
                RandEmptySetup();
            else
                FixedSetup();
        }

        private void RandEmptySetup()
        {
            
        }

        private void FixedSetup()
        {
        }
    }
}
