/*
 * Teleport visual: Execute spawns a mask prefab under the object and makes each of its sprites
 * visible only inside that mask. It then triggers the mask's show animation. After 0.7 seconds it
 * stops iTween on the mask and invokes the callback. ExecutePos does nothing, and subclasses only
 * change the Type to register more teleport variants.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using System;
using UnityEngine;

namespace LordAmbermaze.ObjectEffects
{
    public class TeleportEffect : MonoBehaviour, IObjectEffect
    {
        [SerializeField] private GameObject maskPrefab;
        [SerializeField] private Vector2 _scale;
        [SerializeField] private Color _fadeColor;
        private float _time = .7f;
        private iTween.EaseType easeType = iTween.EaseType.linear;
        /// <summary>
        /// Virtual so that subclasses register under other teleport types in ObjectsEffectManager.
        /// </summary>
        public virtual ObjectEffectType Type => ObjectEffectType.teleport;

        public void Execute(GameObject gameObj, Action callback)
        {
            var mask = CreateMask(gameObj.transform);

            var sprites =  ChangeSprites(gameObj);
            
            Move(gameObj, mask, sprites,  callback);
        }

        public void ExecutePos(GameObject gameObj, Vector2 pos, Action callback)
        {
        }

        private GameObject CreateMask(Transform parent)
        {
            return Instantiate(maskPrefab, parent.position, Quaternion.identity, parent);
        }

        private SpriteRenderer[] ChangeSprites(GameObject gameObj)
        {
            var sprites = gameObj.GetComponentsInChildren<SpriteRenderer>();
            
            foreach (var spriteRenderer in sprites)
            {
                // Nothing here restores the previous mask interaction once the effect ends.
                spriteRenderer.maskInteraction = SpriteMaskInteraction.VisibleInsideMask;
            }

            return sprites;
        }

        private void Move(GameObject gameObj, GameObject mask, SpriteRenderer[] allSprites, Action callback)
        {
            mask.GetComponent<Animator>()?.SetTrigger("show");

            Utils.SetTimeOut(() =>
            {
                iTween.Stop(mask);
                
                callback?.Invoke();

            }, _time);
        }
    }
}
