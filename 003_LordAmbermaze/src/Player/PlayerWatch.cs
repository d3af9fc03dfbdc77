/*
 * Fires the Animator's "show" trigger on each OnSkip call, using the Animator cached in Awake.
 */
using UnityEngine;

namespace LordAmbermaze.Player
{
    public class PlayerWatch : MonoBehaviour
    {
        private Animator anim;

        private void Awake()
        {
            // Expects an Animator on this same GameObject, which OnSkip relies on.
            anim = GetComponent<Animator>();
        }

        internal void OnSkip()
        {
            anim.SetTrigger("show");
        }
    }
}
