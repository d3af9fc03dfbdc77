/*
 * Switches a reward display between a crystal animation and a sprite renderer. SetSprite shows the
 * given sprite and hides the crystal, while ReturnCrystal and OnFinishReward both restore the
 * crystal and clear the sprite.
 */
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.DropRewards
{
    public class LightRewardSprite : MonoBehaviour
    {
        public static LightRewardSprite Instance;
        [SerializeField]
        private bool tutor;
        [SerializeField]
        private GameObject crystal_anim;
        [SerializeField]
        private GameObject random_sprite;
        private SpriteRenderer _renderer;

        void Awake()
        {
            // With tutor set, this object never assigns Instance, so static callers do not reach
            // it.
            if(!tutor)
            {
                Instance = this;
            } 
            // random_sprite must carry a SpriteRenderer, or later sprite changes fail.
            _renderer = random_sprite.GetComponent<SpriteRenderer>();
        }

        public void ReturnCrystal()
        {
            crystal_anim.SetActive(true);
            random_sprite.SetActive(false);
            _renderer.sprite = null;
        }

        public void SetSprite(Sprite sprite)
        {
            crystal_anim.SetActive(false);
            random_sprite.SetActive(true);
            _renderer.sprite = sprite;
        }

        public void OnFinishReward()
        {
            crystal_anim.SetActive(true);
            random_sprite.SetActive(false);
            _renderer.sprite = null;
        }
    }
}
