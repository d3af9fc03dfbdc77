/*
 * Shows the armor worn in the one category set by _armorType. On each change event for that
 * category it swaps the sprite, hides the image and progress bar when the slot is empty, and keeps
 * a child progress bar tied to the worn armor's durability through that armor's OnUseAction event.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Player.State;
using WELSANIA.Core;
using UnityEngine;
using LordAmbermaze.UI.ProgressBar;

namespace LordAmbermaze.UI.Armors
{
    public class ActiveArmor : MonoBehaviour
    {
        [SerializeField] private ArmorType _armorType;

        private IProgressBar _progressBar;
        private UnityEngine.UI.Image _image;
        private ArmorManager _armorManager;
        private Armor _currentArmor;

        private void Start()
        {
            _armorManager = GameMaster.PlayerSystem.ArmorManager;
            _image = GetComponent<UnityEngine.UI.Image>();
            _progressBar = GetComponentInChildren<IProgressBar>();
            _progressBar.SetVisibility(false);
            
            // The event key is the change event joined with this element's category, so this
            // element reacts only to changes in its own slot.
            EventManager.StartListening($"{EventList.ArmorChange}:{_armorType}",OnChange);
        }

        private void OnChange()
        {
            var newArmor = _armorManager.GetCategory(_armorType).GetCurrentArmor();
            var armorNull = newArmor == null;
            // Rebinding only when the armor differs avoids adding UpdateProgress twice to the same
            // armor. The old armor is unsubscribed first, so a removed armor no longer drives this
            // bar.
            if (_currentArmor != newArmor)
            {
                UnsubscribeChanges(_currentArmor);
                _currentArmor = newArmor;
                SubscribeChanges(newArmor);
            }
            if (armorNull)
            {
                _image.enabled = false;
            }
            else
            {
                _image.enabled = true;
                _image.sprite = newArmor.Sprite;
            }
            
            _progressBar.SetVisibility(!armorNull);
        }

        private void SubscribeChanges(Armor armor)
        {
            if(armor == null) return;
            armor.OnUseAction += UpdateProgress;
            // Init fills the bar with the armor's current durability; later values arrive only
            // through UpdateProgress.
            _progressBar.Init(armor.Durability,armor.MaxDurability);
        }

        private void UnsubscribeChanges(Armor armor)
        {
            if(armor == null) return;
            armor.OnUseAction -= UpdateProgress;
        }

        private void UpdateProgress()
        {
            // Reads from _currentArmor, the armor subscribed in SubscribeChanges, so the bar
            // tracks the armor whose event fired.
            _progressBar.SetValue(_currentArmor.Durability,_currentArmor.MaxDurability);
        }
    }
}
