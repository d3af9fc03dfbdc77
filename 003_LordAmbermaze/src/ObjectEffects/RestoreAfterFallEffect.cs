/*
 * Undoes a fall on an object: ExecutePos moves it to the given position, clears sprite masking,
 * resets its scale, adds a Blinking component over its sprites, re-enables a disabled sword, and
 * raises OnRestoreAfterFall shortly afterwards. Execute does nothing, and neither method invokes
 * the callback.
 */
using System;
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.ObjectEffects
{
    public class RestoreAfterFallEffect : MonoBehaviour, IObjectEffect
    {

        public ObjectEffectType Type => ObjectEffectType.restore_after_fall;

        public void Execute(GameObject gameObj, Action callback)
        {
        }

        public void ExecutePos(GameObject gameObj, Vector2 pos, Action callback)
        {
            gameObj.transform.position = pos;
            
            // The event fires after a 0.05 second delay, once the rest of this method has run.
            Utils.SetTimeOut(() =>
            {
                EventManager.TriggerEvent(EventList.OnRestoreAfterFall);
            }, 0.05f);
            
            
            var sprites = gameObj.GetComponentsInChildren<SpriteRenderer>();
                
            foreach (var spriteRenderer in sprites)
            {
                spriteRenderer.maskInteraction = SpriteMaskInteraction.None;
                
                // The scale reset targets the root object with zero time and sits inside the
                // sprite loop, so an object without sprites keeps its scale.
                iTween.ScaleTo(gameObj, iTween.Hash(
                    "scale", Vector3.one,
                    "time", 0
                ));
            }
            
            var blinking = gameObj.AddComponent<Blinking>();
            
            blinking.Execute(sprites);
            
            RestoreSword(gameObj);
        }

        private void RestoreSword(GameObject gameObj)
        {
            // Includes inactive children, since the sword may have been switched off.
            var sword  = gameObj.GetComponentInChildren<SwordAnimation>(true);

            if (sword != null && !sword.enabled)
            {
                sword.enabled = true;
                sword.gameObject.SetActive(true);
            }
        }
    }
    
    
}
