/*
 * A monster whose animator "active" flag is switched by a counter, so highlights from several
 * sources can overlap.
 */
using LordAmbermaze.Battle;
using LordAmbermaze.InteractableSlots;
using UnityEngine;

namespace LordAmbermaze.Monsters
{
    public class ConeBall : Monster
    {
        protected override AInteractableSlots InteractableSlots {get;} = new ConeBallInteractableSlots();
        private Animator anim;
        /// <summary>
        /// This counts pending Highlight calls that have not been matched by an Unhighlight.
        /// </summary>
        private int highlights;
        
        public override bool Init(IBattleManager battleManager)
        {
            // anim is only assigned here, so Init must run before any highlight method is called.
            anim = GetComponentInChildren<Animator>();
            return base.Init(battleManager);
        }

        public void Highlight()
        {
            highlights++;
            if (highlights > 0)
            {
                anim.SetBool("active", true);
            }
        }

        public void Unhighlight()
        {
            highlights--;
            // The flag clears only when the count lands exactly on zero. ClearHighlight resets the
            // count regardless of how many calls are pending.
            if (highlights == 0)
            {
                anim.SetBool("active", false);
            }
        }

        internal void ClearHighlight()
        {
            highlights = 0;
            anim.SetBool("active", false);
        }
    }
}
