/*
 * Plays the show animation trigger on this object's Animator each time a skill-upgrade event fires
 * while the object is enabled.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;

namespace LordAmbermaze.UI.Indicators
{
    public class PlayerUpgradeEffect : MonoBehaviour
    {
        Animator anim;
        void OnEnable()
        {
            anim = GetComponent<Animator>();
            // Subscribes on each enable; OnDisable unsubscribes.
            EventManager.StartListening(EventList.SkillUpgrade, OnUpgrade);
        }
        void OnDisable()
        {
            EventManager.StopListening(EventList.SkillUpgrade, OnUpgrade);
        }
        /// <summary>
        /// The Animator is fetched in OnEnable, so it is set whenever this handler can be called.
        /// </summary>
        void OnUpgrade()
        {
            anim.SetTrigger("show");
        }

    }
}
