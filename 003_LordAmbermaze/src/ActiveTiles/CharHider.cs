/*
 * Turns a serialized set of SpriteRenderers on or off together, so a character stays in play while
 * unseen; BombPit hides a freshly spawned bomb with it and shows it later.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Core.Interfaces;
using UnityEngine;

namespace LordAmbermaze.ActiveTiles
{
    public class CharHider : MonoBehaviour, ICharHider
    {
        [SerializeField]
        private SpriteRenderer[] sprites;
        public void Show()
        {
            foreach(var s in sprites) {
                s.enabled = true;
            }
        }

        public void Hide()
        {
            foreach (var s in sprites)
            {
                s.enabled = false;
            }
        }
    }
}
