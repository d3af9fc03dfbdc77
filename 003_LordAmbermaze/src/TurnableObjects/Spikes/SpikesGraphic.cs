/*
 * Implements the same spike graphics interface with sprite swaps instead of animation: Prepare,
 * Attack and Wait each set the SpriteRenderer's sprite to the matching sprite from the inspector.
 * Init must be called first, since it fetches the SpriteRenderer that SetSprite writes to. If a
 * sprite field is left empty, the renderer shows nothing for that state.
 */
using LordAmbermaze.Battle;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using UnityEngine;

namespace LordAmbermaze.TurnableObjects.Spikes
{
    public class SpikesGraphic: MonoBehaviour, ISpikesGraphics
    {
        private SpriteRenderer renderer;

        [SerializeField]
        private Sprite _wait;
        [SerializeField]
        private Sprite _prepare;
        [SerializeField]
        private Sprite _attack;
        
        public void Init()
        {
            renderer = GetComponent<SpriteRenderer>();
        }

        private void SetSprite(Sprite sprite)
        {
            renderer.sprite = sprite;
        }
        
        public void Prepare()
        {
            SetSprite(_prepare);
        }

        public void Attack()
        {
            SetSprite(_attack);
        }

        public void Wait()
        {
            SetSprite(_wait);
        }
    }
}
