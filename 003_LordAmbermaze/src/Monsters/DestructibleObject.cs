/*
 * A monster that gives no stat reward and does nothing when it dies.
 */
using LordAmbermaze.InteractableSlots;

namespace LordAmbermaze.Monsters
{
    public class DestructibleObject : Monster
    {
        protected override AInteractableSlots InteractableSlots {get;} = new DestructibleObjectInteractableSlots();

        /// <summary>
        /// This flag is public but is not read anywhere in this class.
        /// </summary>
        public bool priorityInit;
        
        protected override void ClaimStatReward()
        {
            // container cannot give rewards
        }

        protected override void OnDeathAction()
        {
        }
    }
}
