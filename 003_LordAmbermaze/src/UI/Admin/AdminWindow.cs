/*
 * A testers-only debug panel that the OpenAdmin button toggles open and closed. Opening it frees
 * and shows the cursor, and closing it hides and locks the cursor again. Its public methods are UI
 * button handlers. Some raise an EventManager event to open another screen and then close the
 * panel. Others grant resources or flags through Reward(...).Claim() and leave the panel open.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Player;
using UnityEngine;
using UnityEngine.EventSystems;

namespace LordAmbermaze.UI.Admin
{
    public class AdminWindow : MonoBehaviour
    {
        [SerializeField] private GameObject panel;
        private bool _active = false;


        /// <summary>
        /// Close runs before the visibility check, so the panel is hidden and the cursor locked
        /// even in builds where the whole object is then deactivated. A deactivated object gets no
        /// Update, so the toggle button does nothing unless AdminSettings.IS_FOR_TESTERS is set.
        /// </summary>
        private void Awake()
        {
            Close();
            gameObject.SetActive(AdminSettings.IS_FOR_TESTERS);
        }

        private void Open()
        {
            _active = true;
            panel.SetActive(true);
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        private void Close()
        {
            _active = false;
            panel.SetActive(false);
            Cursor.visible = false;
            Cursor.lockState = CursorLockMode.Locked;
        }

        private void Update()
        {
            if (InputManagerC.GetButtonDown(Buttons.OpenAdmin))
            {
                // The flag is flipped first to choose the branch; Open and Close then set it again
                // to the same value.
                _active = !_active;
                if (_active)
                {
                    Open();
                }
                else
                {
                    Close();
                }
            }
        }

        /// <summary>
        /// This handler and the other screen-opening ones call Close after raising their event.
        /// </summary>
        public void SetSkills()
        {
            EventManager.TriggerEvent(EventList.OpenSkills);
            Close();
        }
        
        public void SetSkillsShop()
        {
            EventManager.TriggerEvent(EventList.OpenSkillsShop);
            Close();
        }

        public void ActivateEstus()
        {
            // Writes 1 under this key in Global storage, unlike the resource grants below, which
            // go to Session storage.
            new Reward(StorageType.Global, "P::estus_active", 1f).Claim();
        }

        public void GiveTempHeart()
        {
            PlayerState.AddOverHp(1);
        }

        public void OpenStatuesShop()
        {
            EventManager.TriggerEvent(EventList.OpenStatuesShop);
            Close();
        }

        public void ActivateSkill(int skillId)
        {
            LordAmbermaze.Player.State.GameMaster.PlayerSystem.SkillsManager.GetSkill(skillId).Obtain();
        }

        public void ClearAchievments()
        {
            AchievmentsController.ClearAll();
        }

        /// <summary>
        /// Amounts come from the button binding and go to Session storage as gold.
        /// </summary>
        public void AddGold(int amount)
        {
            new Reward(StorageType.Session, ResType.Gold, amount).Claim();
        }

        public void AddGoldBar(int amount)
        {
            new Reward(StorageType.Session, ResType.GoldBar, amount).Claim();
        }

        public void AddCrystals(int amount)
        {
            new Reward(StorageType.Session, ResType.Crystal, amount).Claim();
        }
    }
}
