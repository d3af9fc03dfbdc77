/*
 * Mirrors the player's current active item in an Image. On each ActiveItemChange event the image
 * is hidden when ItemsManager has no current item, and otherwise shows that item's sprite. Start
 * caches the manager and image before it subscribes, so the handler never finds them unset. Until
 * the first event arrives, the image keeps its editor state.
 */
using LordAmbermaze.Consumables.Items;
using LordAmbermaze.Core;
using LordAmbermaze.Player.State;
using UnityEngine;
using UnityEngine.UI;
using WELSANIA.Core;

namespace LordAmbermaze.UI.Inventory
{
    public class ActiveItem : MonoBehaviour
    {
        private Image _image;
        private ItemsManager _itemsManager;
        private void Start()
        {
            _itemsManager = GameMaster.PlayerSystem.ItemsManager;
            _image = GetComponent<Image>();
            EventManager.StartListening(EventList.ActiveItemChange, OnChange);
        }
        
        private void OnChange()
        {
            if (_itemsManager.CurItem == null)
            {
                _image.enabled = false;
                return;
            }
            _image.enabled = true;
            _image.sprite = _itemsManager.CurItem.Sprite;
        }
    }
}
