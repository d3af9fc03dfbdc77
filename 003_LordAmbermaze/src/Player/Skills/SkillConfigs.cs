/*
 * Scene singleton that holds every skill asset and returns them by Id. Awake builds the lookup
 * before handing itself to the skills manager and activating slots, so lookups already work during
 * that setup. It also rechecks slots after a reload on death and switches slot sets when the
 * SwitchSlots button is pressed.
 */
using System.Collections.Generic;
using System.Linq;
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.Player.Skills
{
    public class SkillConfigs: Singleton<SkillConfigs>
    {
        [SerializeField] private SkillConfig[] _skillConfig;
        public SkillConfig[] Configs => _skillConfig;
        private Dictionary<int, SkillConfig> _skillsDict = new();
        
        public override void Awake()
        {
            base.Awake();
            // ToDictionary throws if two configs share an Id.
            _skillsDict = _skillConfig.ToDictionary(skillConfig => skillConfig.Id,
                skillConfig => skillConfig);
            GameMaster.PlayerSystem.SkillsManager.Init(this);
            GameMaster.PlayerSystem.SkillSlotsManager.ActivateSlots();
        }

        private void OnEnable()
        {
            EventManager.StartListening(CommonEventList.ReloadAfterDeath, OnDeath);
        }

        private void OnDisable()
        {
            EventManager.StopListening(CommonEventList.ReloadAfterDeath, OnDeath);
        }

        private void OnDeath()
        {
            GameMaster.PlayerSystem.SkillSlotsManager.CheckSlots();
        }

        public void Update()
        {
            if (ButtonWrap.GetButtonDown(Buttons.SwitchSlots))
            {
                GameMaster.PlayerSystem.SkillSlotsManager.SwitchSlots();
            }
        }

        public SkillConfig GetConfig(int id)
        {
            // Returns null for an unknown id.
            _skillsDict.TryGetValue(id, out var config);
            return config;
        }
    }
}
