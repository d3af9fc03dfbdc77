/*
 * Relays slot-change notifications to the matching skill-bar slot. Awake collects the child slot
 * components, Start initialises each one, and from then on each OnSlotChanged event refreshes the
 * slot whose resolved id matches.
 */
using System.Linq;
using LordAmbermaze.Player.State;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    public class SkillSlotsUI : MonoBehaviour
    {
        private SkillSlotUI[] _skillSlots;
        /// <summary>
        /// OnEnable runs before Start, so events can arrive before the slots are initialised; this
        /// flag drops them until then.
        /// </summary>
        private bool _init;

        private void Awake()
        {
            _skillSlots = GetComponentsInChildren<SkillSlotUI>();
        }

        private void Start()
        {
            foreach (var slot in _skillSlots)
            {
                slot.Init();
            }

            _init = true;
        }

        private void OnEnable()
        {
            GameMaster.PlayerSystem.SkillSlotsManager.OnSlotChanged += OnSlotChanged;
        }

        private void OnDisable()
        {
            GameMaster.PlayerSystem.SkillSlotsManager.OnSlotChanged -= OnSlotChanged;
        }

        private void OnSlotChanged(int slotId)
        {
            if (_init == false)
            {
                return;
            }

            // The first slot with a matching id is refreshed; if none matches, nothing happens.
            var skillSlotUI = _skillSlots.FirstOrDefault(slot => slot.SlotId == slotId);
            skillSlotUI?.OnChange();
        }
    }
}
