/*
 * Shows the button only when at least one of four equipment conditions passes, keys 10, 13, 14 and
 * 15 each tested as GreaterOrEqual 1. It highlights the button when a skill purchase makes it
 * appear. The check runs at Start and on each SkillBuy event, and the "SwitchSlots" event hides
 * the highlight.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LordAmbermaze
{
    public class WatchHighSkills : MonoBehaviour
    {
        public GameObject button;
        public GameObject highlight;

        void Start()
        {
            CheckBool(true);
        }

        void Check()
        {
            CheckBool(false);
        }

        void CheckBool(bool onStart)
        {
            var rageMinus = (new Condition(StorageType.Equipment, 14.ToString(), 1, comparators.GreaterOrEqual)).Test();
            var rageProgress = (new Condition(StorageType.Equipment, 15.ToString(), 1, comparators.GreaterOrEqual)).Test();
            var lastChance = (new Condition(StorageType.Equipment, 10.ToString(), 1, comparators.GreaterOrEqual)).Test();
            var heavenCry = (new Condition(StorageType.Equipment, 13.ToString(), 1, comparators.GreaterOrEqual)).Test();

            var flag = rageMinus || rageProgress || lastChance || heavenCry;
            // The highlight appears only on a later check where the button goes from hidden to
            // shown, not at Start and not when it was already visible.
            if (flag && !onStart && !button.activeSelf)
            {
                highlight.SetActive(true);
            }
            button.SetActive(flag);
        }

        private void OnEnable()
        {
            EventManager.StartListening(CommonEventList.SkillBuy, Check);
            EventManager.StartListening("SwitchSlots", HideHighlight);
            
        }
        private void OnDisable()
        {
            EventManager.StopListening(CommonEventList.SkillBuy, Check);
            EventManager.StopListening("SwitchSlots", HideHighlight);
        }

        void HideHighlight()
        {
            highlight.SetActive(false);
        }
    }
}
