/*
 * One cactus segment whose collider and "active" animation state switch together; it starts off so
 * it blocks nothing until activated.
 */
using UnityEngine;

namespace LordAmbermaze
{
    public class CactusShield : MonoBehaviour
    {
        private Animator anim;
        private BoxCollider2D coll;

        private void Awake()
        {
            anim = GetComponentInChildren<Animator>();
            coll = GetComponent<BoxCollider2D>();
            // Disabled at start so the shield is inert until Activate.
            coll.enabled = false;
        }

        public void Activate()
        {
            coll.enabled = true;
            anim.SetBool("active", true);
        }

        public void Deactivate()
        {
            coll.enabled = false;
            anim.SetBool("active", false);
        }
    }
}
