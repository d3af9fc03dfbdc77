/*
 * Hides a boss with teleport effects when BossHideCutscene is raised, and keeps it hidden on later
 * loads once its id is saved.
 */
using WELSANIA.Core;
using WELSANIA.Core.UUID;
using LordAmbermaze.Core;
using LordAmbermaze.Effects;
using LordAmbermaze.ObjectEffects;
using UnityEngine;

namespace LordAmbermaze.Cutscenes
{
    public class TeleportBoss : UUID
    {
        void Start() {
            if (used_id()) {
                gameObject.SetActive(false);
            }
        }

        public void OnEnable()
        {
            // The subscription lasts only while the object is enabled.
            EventManager.StartListening("BossHideCutscene", HideBoss);
        }

        public void OnDisable()
        {
            EventManager.StopListening("BossHideCutscene", HideBoss);
        }

        public void HideBoss() {
            Singleton<EffectsManager>.Instance.CreateEffect(EffectType.boss_teleport_particles, transform.position);
            // Timeline: particles at once, teleport effects after 0.3 s, then saved and
            // deactivated after a further 1 s, 1.3 s in all.
            Utils.SetTimeOut(
                () => {
                    Singleton<ObjectsEffectManager>.Instance.AddEffect(gameObject, ObjectEffectType.teleport);
                    Singleton<EffectsManager>.Instance.CreateEffect(EffectType.boss_teleport, transform.position);
                    Utils.SetTimeOut(() => {
                        save_id();
                        this.gameObject.SetActive(false);
                    }, 1f);
                }, 0.3f);
        }
    }
}
