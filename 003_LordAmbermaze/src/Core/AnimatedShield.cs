/*
 * A shield indicator that remembers the last state passed to Set and plays the animator's crush
 * trigger when that state drops from active to inactive.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
    public class AnimatedShield: MonoBehaviour
    {
        [SerializeField]
        private Color _activeColor;
        [SerializeField]
        private Color _inactiveColor;

        private SpriteRenderer renderer;
        private Animator _anim;
        private bool prevActive;

        private void Awake()
        {
            renderer = GetComponent<SpriteRenderer>();
            _anim = GetComponent<Animator>();
        }

        public void Set(bool active)
        {
            // Only the active-to-inactive edge fires; prevActive starts false, so a first or
            // repeated false does nothing.
            if (prevActive && !active)
            {
                _anim.SetTrigger("crush");
            }
            prevActive = active;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

    } 
}
