/*
 * Shows the skill assigned to one numbered slot as an icon and keeps it in step with the saved
 * slot state. When the component is enabled, at Start, or when the slots manager reports a change
 * for this slot id, it reads the stored skill id for the slot. It then either hides the icon or
 * resolves the skill and displays it. Set also pushes the skill into the matching SkillSlot, so
 * the shown skill and the slot object change together. Select and Deselect only forward to an
 * optional ISelection on the same object.
 */
using LordAmbermaze.Depot;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Skills
{
    public class SkillSlotSetupUI : MonoBehaviour
    {
        public SkillType        SkillType;
        public Skill            Skill;
        /// <summary>
        /// Index of this slot. It is used both to read the saved state and to filter change events
        /// from the slots manager.
        /// </summary>
        [SerializeField] private int    _slotId;
        [SerializeField] private Image  _image;
        
        private RectTransform _rectTransform;
        private ISelection _selection;
        private SkillSlot _skillSlot;

        public int SlotId => _slotId;

        void OnEnable()
        {
            GameMaster.PlayerSystem.SkillSlotsManager.OnSlotChanged += CheckSlotChange;
            // Refreshes on every enable, so a slot that changed while this object was inactive,
            // and so received no events, still shows correctly.
            OnSlotChanged();
        }
        void OnDisable()
        {
            GameMaster.PlayerSystem.SkillSlotsManager.OnSlotChanged -= CheckSlotChange;
        }
        void CheckSlotChange(int slotId)
        {
            if (slotId == _slotId)
            {
                OnSlotChanged();
            }
        }

        void OnSlotChanged()
        {
            var skillId = Storage.Instance.DataS.SlotsState.GetSkill(_slotId);
            // A negative stored id marks an empty slot.
            if (skillId < 0)
            {
                Unset();
            }
            else
            {
                Set(skillId);
            }
        }
        
        
        void Awake()
        {
            _selection = GetComponent<ISelection>();
            _rectTransform = _image.GetComponent<RectTransform>();
        }

        void Start()
        {
            _skillSlot = GameMaster.PlayerSystem.SkillSlotsManager.GetSlot(_slotId);
            
            OnSlotChanged();
        }

        public void Select()
        {
            _selection?.Select();
        }

        public void Deselect()
        {
            _selection?.Deselect();
        }

        private void CalcRectSize(Sprite skillSprite, out int sizeX, out int sizeY)
        {
            var skillSpriteRect = skillSprite.rect;
            var skillSize = skillSpriteRect.size;
            // The cast truncates before doubling, so a 16.5 by 24 sprite rect gives 32 by 48.
            sizeX = (int)skillSize.x * 2;
            sizeY = (int)skillSize.y * 2;
        }

        void Set(int skillId)
        {
            var skill = GameMaster.PlayerSystem.SkillsManager.GetSkill(skillId);
            Set(skill);
        }
        
        public void Set(Skill skill)
        {
            SoundManager.PlaySound(SoundType.Misc_OK);
            if (skill == null)
            {
                Unset();
            }

            // Setting the skill that is already shown returns here without touching the slot or
            // icon again, though the confirm sound has already played.
            if (Skill != null && Skill.Equals(skill)) return;
            Skill = skill;
            if (skill == null)
            {
                return;
            }

            Sprite skillSprite = skill.GetSkillSprite();

            // Fetched here because Set can run from OnEnable, which happens before Start has
            // cached the slot.
            if (_skillSlot == null)
            {
                _skillSlot = GameMaster.PlayerSystem.SkillSlotsManager.GetSlot(_slotId);
            }
            _skillSlot.SetSkill(skill);

            _image.gameObject.SetActive(true);
            _image.sprite = skillSprite;

            CalcRectSize(skillSprite, out var sizeX, out var sizeY);
            _rectTransform.sizeDelta = new Vector2(sizeX, sizeY);
        }

        public void Unset()
        {
            Skill = null;
            _image.gameObject.SetActive(false);
        }

        public void RemoveSkill(Skill skill)
        {
            // Clears the slot object only when the given skill is the one currently shown; the
            // icon itself is not changed here.
            if (Skill != null && Skill.Equals(skill))
            {
                _skillSlot.SetSkill(null);
            }
        }
    }
}
