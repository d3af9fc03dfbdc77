/*
 * Shows the skill assigned to one skill-bar slot. Init caches each image's RectTransform, hides
 * everything, then calls OnChange. OnChange reads the slot's skill id from storage and either
 * clears the slot or fills every image with the skill sprite at double its pixel size. The slot's
 * id is looked up from its position each time, so a reordered slot layout changes which skill it
 * shows.
 */
using WELSANIA.Core;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player;
using LordAmbermaze.Player.Skills;
using LordAmbermaze.Player.State;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Skills
{
    public class SkillSlotUI : MonoBehaviour
    {
        private Skill _curSkill;

        /// <summary>
        /// Resolved on every read, so it follows the current position-to-id mapping in stored slot
        /// state.
        /// </summary>
        public int SlotId => Storage.Instance.DataS.SlotsState.GetSlotIdByPos(SlotPos);
        public int SlotPos;
        [SerializeField] private string _counterName;
        [SerializeField] private Image[] _images;
        [SerializeField] private GameObject _hotkey;

        private SlotCooldown _slotCooldown;
        /// <summary>
        /// Kept index-parallel to _images, so Init must run before SetSkill reads it.
        /// </summary>
        private RectTransform[] _rectTransforms;
        private BaseCondition _availableBaseCondition;

        public void Init()
        {
            // Built from the serialized counter name when the slot initialises.
            _availableBaseCondition =
                new BaseCondition(StorageType.Temp, _counterName, 1, comparators.Greater);
            _rectTransforms = new RectTransform[_images.Length];

            for (var i = 0; i < _images.Length; i++)
            {
                var skillImage = _images[i];
                _rectTransforms[i] = skillImage.GetComponent<RectTransform>();
                skillImage.gameObject.SetActive(false);
            }

            _slotCooldown = transform.GetComponent<SlotCooldown>();

            if (_hotkey != null)
            {
                _hotkey.SetActive(false);
            }

            // Syncs the display with whatever skill is already stored for this slot.
            OnChange();
        }

        /// <summary>
        /// The int cast applies before doubling: a sprite rect of 32.7 by 48 gives 32 * 2 = 64 by
        /// 96.
        /// </summary>
        private void CalcRectSize(Sprite skillSprite, out int sizeX, out int sizeY)
        {
            var rect = skillSprite.rect.size;
            sizeX = (int)rect.x * 2;
            sizeY = (int)rect.y * 2;
        }

        private void OnEnable()
        {
            // Paired with the unsubscribe in OnDisable, so a disabled slot receives no mana-change
            // callbacks.
            PlayerState.SubscribeManaChange(CheckIsActive);
        }

        private void OnDisable()
        {
            PlayerState.UnsubscribeManaChange(CheckIsActive);
        }

        private void CheckIsActive()
        {
        }

        public void OnChange()
        {
            var skillId = Storage.Instance.DataS.SlotsState.GetSkill(SlotId);
            // A negative id marks an empty slot.
            if (skillId < 0)
            {
                UnsetSkill();
                return;
            }

            // Same skill as shown already, so the sprites, sizes and cooldown are left untouched.
            if (skillId == _curSkill?.Id)
            {
                return;
            }

            var skill = GameMaster.PlayerSystem.SkillsManager.GetSkill(skillId);
            SetSkill(skill);
        }

        private void SetSkill(Skill skill)
        {
            _curSkill = skill;
            _slotCooldown.SetSkill(skill);

            var skillSprite = skill.GetSkillSprite();
            CalcRectSize(skillSprite, out var sizeX, out var sizeY);

            for (var i = 0; i < _images.Length; i++)
            {
                var skillImage = _images[i];
                var rectTransform = _rectTransforms[i];
                skillImage.sprite = skillSprite;
                skillImage.gameObject.SetActive(true);
                rectTransform.sizeDelta = new Vector2(sizeX, sizeY);
            }

            if (_hotkey != null)
            {
                // The hotkey hint is shown only for skills that are not passive.
                _hotkey.SetActive(!skill.IsPassive);
            }
        }

        private void UnsetSkill()
        {
            // Null is passed so the cooldown display no longer tracks a skill.
            _slotCooldown.SetSkill(null);
            _curSkill = null;
            foreach (var skillImage in _images)
            {
                skillImage.gameObject.SetActive(false);
            }

            if (_hotkey != null)
            {
                _hotkey.SetActive(false);
            }
        }
    }
}
