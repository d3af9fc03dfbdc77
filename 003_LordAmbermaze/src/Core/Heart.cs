/*
 * A heart indicator that tints its sprite with one of two inspector-set colours on each Set call,
 * or deactivates its GameObject on Hide.
 */
using UnityEngine;

namespace LordAmbermaze.Core
{
    public class Heart: MonoBehaviour
    {
        [SerializeField]
        private Color _activeColor;
        [SerializeField]
        private Color _inactiveColor;

        private SpriteRenderer renderer;

        private void Awake()
        {
            renderer = GetComponent<SpriteRenderer>();
        }
        

        /// <summary>
        /// Relies on the renderer cached in Awake, so it must not run before Awake.
        /// </summary>
        public void Set(bool active)
        {
            renderer.color = active ? _activeColor: _inactiveColor;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

    } 
}
