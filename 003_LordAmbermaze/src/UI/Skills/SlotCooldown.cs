/*
 * Draws one skill slot's cooldown state: a fill image for recharge progress, a uses counter or an
 * infinity sign, up to two mana pips and a disabled overlay. SetSkill binds a skill and subscribes
 * to its cooldown and passive toggle events. While the slot is enabled, player resource changes
 * and upgrade events call CheckIsActive, which recolors the pips and falls through to OnChange.
 * OnChange redraws fill, uses text and pips from the bound cooldown, and when the fill tweens back
 * to full after a cooldown, it plays the finish effect once.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Image = UnityEngine.UI.Image;

namespace LordAmbermaze.UI.Skills
{
    public class SlotCooldown : MonoBehaviour
    {
        /// <summary>
        /// Most pips a slot can show; _manaSlots needs at least this many entries, each with an
        /// Image as its first child.
        /// </summary>
        private const int MaxMana = 2;

        [SerializeField] GameObject _usesObj;
        [SerializeField] GameObject _infinityObj;
        [SerializeField] GameObject _manaObj;
        [SerializeField] GameObject[] _manaSlots;
        [SerializeField] Image _fillImage;
        [SerializeField] GameObject _disabledObj;
        
        private Image[] _manaIcons = new Image[MaxMana];

        
        private TextMeshProUGUI _usesText;
        private Effects.IEffect _finishFillEffect;
        private Player.Skills.Cooldown _cooldown;
        private Player.Skills.Skill _skill;
        /// <summary>
        /// Set true the first time OnChange sees the cooldown running, and cleared only when the
        /// finish effect plays, so the effect fires once per cooldown.
        /// </summary>
        private bool _wasOnCooldown;


        private void Awake()
        {
            _usesText = _usesObj.GetComponentInChildren<TextMeshProUGUI>();
            _finishFillEffect = GetComponent<Effects.IEffect>();
            for (int i = 0; i < MaxMana; i++)
            {
                // Each pip's icon is its first child's Image; Awake throws if fewer than MaxMana
                // pips are assigned.
                _manaIcons[i] = _manaSlots[i].transform.GetChild(0).gameObject.GetComponent<Image>();
            }
        }

        
        /// <summary>
        /// Subscriptions exist only while the slot is enabled and are removed in OnDisable, so a
        /// disabled slot ignores resource and upgrade changes.
        /// </summary>
        private void OnEnable()
        {
            Player.PlayerState.SubscribeManaChange(CheckIsActive);
            Player.PlayerState.SubscribeArrowsChange(CheckIsActive);
            Player.PlayerState.SubscribeBombsChange(CheckIsActive);
            WELSANIA.Core.EventManager.StartListening("SkillUpgrade", CheckIsActive);
            WELSANIA.Core.EventManager.StartListening("CheckInifinitySkill", CheckUses);
        }
        
        private void OnDisable()
        {
            Player.PlayerState.UnsubscribeManaChange(CheckIsActive);
            Player.PlayerState.UnsubscribeArrowsChange(CheckIsActive);
            Player.PlayerState.UnsubscribeBombsChange(CheckIsActive);
            WELSANIA.Core.EventManager.StopListening("SkillUpgrade", CheckIsActive);
            WELSANIA.Core.EventManager.StopListening("CheckInifinitySkill", CheckUses);
        }


        /// <summary>
        /// Picks between the numeric uses counter and the infinity sign; a slot with no cooldown or
        /// with unlimited charges shows neither.
        /// </summary>
        private void CheckUses()
        {
            if (_cooldown == null)
            {
                _usesObj.SetActive(false);
                _infinityObj.SetActive(false);
                return;
            }
            
            if (_cooldown.HaveUnlimitedCharges)
            {
                _usesObj.SetActive(false);
                _infinityObj.SetActive(false);
                return;
            }

            // Which of the two is shown depends only on the player's bomb infinity flag.
            bool _isBombInfinity = Player.PlayerState.IsBombsInfinity;
            _usesObj.SetActive(!_isBombInfinity);
            _infinityObj.SetActive(_isBombInfinity);
        }
        
        
        private void CheckIsActive()
        {
            for (int i = 0; i < MaxMana; i++)
            {
                // Without a bound cooldown the cost is taken as 1. Every pip gets the same color,
                // red while current mana is below the full cost; example: cost 2 with 1 mana turns
                // both pips red.
                int manaCost = _cooldown != null ? _cooldown.ManaCost : 1;
                _manaIcons[i].color = Player.PlayerState.CurrentMana >= manaCost ? Color.white : Color.red;
            }

            OnChange();
        }

        
        /// <summary>
        /// Public so it can be subscribed to the skill's passive toggle; for toggle skills the fill
        /// mirrors whether the passive is on.
        /// </summary>
        public void OnToggle()
        {
            if (_skill.IsToggle == true)
            {
                _fillImage.enabled = _skill.PassiveActivated;
            }
        }

        
        /// <summary>
        /// A null or passive skill clears the slot and hides uses and mana; any other skill is
        /// bound, its events are subscribed and the slot is redrawn at once.
        /// </summary>
        public void SetSkill(Player.Skills.Skill skill)
        {
            _fillImage.enabled = true;
            if (skill == null || skill.IsPassive)
            {
                Unset();
                _usesObj.SetActive(false);
                _manaObj.SetActive(false);
                return;
            }
            // Starts unarmed; the OnChange call below arms it if the new cooldown is already
            // running.
            _wasOnCooldown = false;
            
            _skill = skill;

            skill.OnPassiveToggle += OnToggle;
            _cooldown = skill.Cooldown;

            _cooldown.OnChange += OnChange;
            CheckUses();
            UpdateManaSlot();
            OnChange();
        }

        /// <summary>
        /// Unsubscribes from the bound skill and cooldown and hides every pip; with no cooldown
        /// bound there is nothing to undo. _skill keeps its reference.
        /// </summary>
        private void Unset()
        {
            if (_cooldown == null)
            {
                return;
            }
            
            _skill.OnPassiveToggle -= OnToggle;
            _cooldown.OnChange -= OnChange;
            _cooldown = null;
            for (int j = 0; j < MaxMana; j++)
            {
                _manaSlots[j].SetActive(false);
            }
        }
        

        /// <summary>
        /// Central redraw, reached from the cooldown's event, from CheckIsActive and from SetSkill;
        /// it does nothing while no skill is bound.
        /// </summary>
        private void OnChange()
        {
            if (_cooldown == null)
            {
                return;
            }
            // Once armed, the flag is not overwritten here, so it survives until CheckEffect
            // clears it, even after IsCooldown turns false.
            if (_wasOnCooldown == false)
            {
                _wasOnCooldown = _cooldown.IsCooldown;
            }
            UpdateFillImage();
            UpdateUses();
            UpdateManaSlot();
        }

        private void UpdateFillImage()
        {
            // For toggle skills the fill is driven by OnToggle instead.
            if (_fillImage == null || _skill.IsToggle)
            {
                return;
            }
            
            var _haveCharges = _cooldown.HaveCharges;
            // The fill shows only with charges and enough mana; the overlay shows when the arrow,
            // mana or bomb check disables the skill.
            _fillImage.enabled = _haveCharges && !_cooldown.IsManaSkillDisabled();
            _disabledObj.SetActive(_cooldown.IsArrowSkillDisabled()
                                   || _cooldown.IsManaSkillDisabled()
                                   || _cooldown.IsBombSkillDisabled());
            if (_haveCharges == false)
            {
                return;
            }
            // With too little mana, the fill keeps its last amount; with charges but too few
            // arrows or bombs, it is hidden.
            if (_cooldown.HaveEnoughMana() == false)
            {
                return;
            }
            if (_cooldown.HaveEnoughArrows() == false || _cooldown.HaveEnoughBombs() == false)
            {
                _fillImage.enabled = false;
                return;
            }
            float cooldownPercent = _cooldown.CooldownPercent();
            // Zero is applied at once rather than tweened, and skips the effect check.
            if (cooldownPercent == 0f)
            {
                _fillImage.fillAmount = cooldownPercent;
                return;
            }
            // Tweens the fill over 0.1 seconds and checks the effect on completion with the
            // percent captured before the tween. Example: reaching 1 while armed plays the finish
            // effect once and disarms.
            _fillImage.DOFillAmount(cooldownPercent, 0.1f).OnComplete(() =>
            {
                CheckEffect(cooldownPercent);
            });
        }
        
        private void CheckEffect(float percent)
        {
            // Approximately allows for float error in the reported percent.
            if (Mathf.Approximately(percent, 1f) && _wasOnCooldown)
            {
                _wasOnCooldown = false;
                _finishFillEffect.Execute(null);
            }
        }

        private void UpdateUses()
        {
            if (_cooldown.HaveUnlimitedCharges)
            {
                // Unlimited skills keep whatever text the counter had; CheckUses hides the counter
                // for them.
                return;
            }
            _usesText.text = _cooldown.ChargesInRoom.ToString();
        }

        private void UpdateManaSlot()
        {
            // Guards against an unbound cooldown and a missing or short pip array, since this also
            // runs from SetSkill before OnChange.
            if (_cooldown == null || _manaObj == null || _manaSlots == null || _manaSlots.Length < MaxMana)
                return;

            _manaObj.SetActive(_cooldown.NeedMana);

            // A cost of zero or less still shows one pip, and a cost above MaxMana shows both;
            // example: cost 2 shows pips 0 and 1, cost 1 only pip 0.
            int manaCost = _cooldown.ManaCost > 0 ? _cooldown.ManaCost : 1;

            for (int i = 0; i < MaxMana; i++)
            {
                _manaSlots[i].SetActive(i < manaCost);
            }
        }
    }
}
