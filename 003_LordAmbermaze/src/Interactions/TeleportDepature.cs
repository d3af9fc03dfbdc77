/*
 * Plays a teleport departure on this object: a teleport2 effect at its position, then after 0.3 s
 * a teleport2 object effect on itself plus a teleport effect at its position at that moment.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using WELSANIA.Core;
using LordAmbermaze.ObjectEffects;
using UnityEngine;

namespace LordAmbermaze.Interactions
{
    public class TeleportDepature : MonoBehaviour
    {
        public void TeleportDepature2()
        {
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.teleport2, transform.position);
            Utils.SetTimeOut(() =>
            {
                Singleton<ObjectsEffectManager>.Instance.AddEffect(gameObject, ObjectEffectType.teleport2);
                Singleton<EffectsManager>.Instance.CreateEffect(EffectType.teleport, transform.position);
            }, 0.3f);
        }

        public ObjectEffectType effectType = ObjectEffectType.teleport2;
    }
}
