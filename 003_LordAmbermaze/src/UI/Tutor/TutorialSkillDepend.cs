/*
 * Shows each listed object only while its skill slot holds the skill SkillId. The check runs on
 * enable, at Start and on every slot change event from the player's skill slot manager.
 */
using UnityEngine;

namespace LordAmbermaze.UI.Tutor
{
    [System.Serializable]
    public class SlotDependEl
    {
        public GameObject Obj;
        public int SlotId;
    }
    
    public class TutorialSkillDepend : MonoBehaviour
    {
        public int SkillId;

        [SerializeField] SlotDependEl[] _elements;
        
        Player.Skills.SkillSlotsManager _skillSlotsManager;

        void Awake()
        {
            // The manager is fetched in Awake because OnEnable runs before Start and subscribes to
            // it right away.
            _skillSlotsManager = Player.State.GameMaster.PlayerSystem.SkillSlotsManager;
        }

        void Start()
        {
            OnSlotChange();
        }

        void OnEnable()
        {
            _skillSlotsManager.OnSlotChanged += OnSlotChange;
            
            OnSlotChange();
        }

        void OnDisable()
        {
            _skillSlotsManager.OnSlotChanged -= OnSlotChange;
        }

        void OnSlotChange(int slotId)
        {
            // The changed slot id is ignored, and every element is checked again.
            OnSlotChange();
        }

        void OnSlotChange()
        {
            foreach (var el in _elements)
            {
                var skill = _skillSlotsManager.GetSkill(el.SlotId);
                var state = skill == this.SkillId;
            
                el.Obj.SetActive(state);
            }
        }
    }
}
