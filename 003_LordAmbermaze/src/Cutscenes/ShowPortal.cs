/*
 * Keeps a portal's collider hidden until Show activates it and sets the animator's show flag; with
 * initShow this happens at Start.
 */
using UnityEngine;

namespace LordAmbermaze.Cutscenes
{
    public class ShowPortal : MonoBehaviour
    {
        [SerializeField]
        private GameObject _portalCollider;
        [SerializeField]
        private bool initShow = false;
        
        private Animator _anim;
        
        private void Start()
        {
            _portalCollider.SetActive(false);
            _anim = GetComponent<Animator>();

            if (initShow)
            {
                // The show flag is set while the Animator is disabled, and the Animator is enabled
                // again right after.
                _anim.enabled = false;
                Show();
                _anim.enabled = true;
            }
        }

        public void Show()
        {
            _portalCollider.SetActive(true);
            _anim.SetBool("show", true);
        }
    }
}
