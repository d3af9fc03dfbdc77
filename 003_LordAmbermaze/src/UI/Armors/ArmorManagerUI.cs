/*
 * Builds a horizontal list of UI elements, one per worn armor, from the player's armor manager and
 * keeps it sorted and in step with take and drop events. A ListSelector sized to the element count
 * and a horizontal input wrapper drive the highlight while the list is active. Activate turns that
 * state on, and dropping an armor turns it off again, which releases the in-game input block.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Core;
using LordAmbermaze.Player.Armors;
using LordAmbermaze.Player.State;
using WELSANIA.Core;
using WELSANIA.Core.Selector;
using UnityEngine;

namespace LordAmbermaze.UI.Armors
{
    public class ArmorManagerUI : MonoBehaviour
    {
        [SerializeField] private GameObject _armorUiElementPrefab;
        [SerializeField] private Transform _armorsContainer;
        private List<ArmorUiElement> _armorElements = new List<ArmorUiElement>();
        private ArmorManager _armorManager;
        
        public IListSelector _listSelector;

        public ISelectorInput _selectorInput;
        
        private bool _active;

        private void OnEnable()
        {
            // On the first enable Start has not run yet and subscribes itself.
            if (_armorManager != null)
                StartListening();
        }

        /// <summary>
        /// Handlers are removed here and added again in OnEnable, so a disabled list holds no
        /// subscriptions and re-enabling does not add them twice.
        /// </summary>
        private void OnDisable()
        {
            _armorManager.OnActivate -= Activate;
            _armorManager.OnTakeArmor -= OnTakeArmor;
            _armorManager.OnDropArmor -= OnDropArmor;
        }

        private void Start()
        {
            // The selector starts sized to the still empty list. Init and every take or drop call
            // UpdateSelector to resize it to the real count.
            _listSelector = new ListSelector(_armorElements.Count);
            _selectorInput = new HorizontalListSelectorInput(_listSelector, OnSelect, OnClick);
            
            // The manager must be fetched before StartListening and Init, since both use it
            // directly.
            _armorManager = GameMaster.PlayerSystem.ArmorManager;
            StartListening();
            Init();
        }
        private void Update()
        {
            if (_armorElements.Count<=0 && !_active)
                return;

            // Selector input is polled only while active, so outside that state the highlight does
            // not move.
            if (_active)
            {
                _selectorInput.CustomUpdate();
            }

        }

        private void StartListening()
        {
            _armorManager.OnActivate += Activate;
            _armorManager.OnTakeArmor += OnTakeArmor;
            _armorManager.OnDropArmor += OnDropArmor;
        }
        
        private void Init()
        {
            foreach (var category in _armorManager.ArmorCategories)
            {
                // Only categories with a worn armor get an element, so empty slots leave no gap in
                // the list.
                if(category.WearedArmor != null)
                    CreateArmorElement(category.WearedArmor);
            }
            UpdateSelector();
        }

        private void OnTakeArmor(Armor tookArmor)
        {
            CreateArmorElement(tookArmor);
            UpdateSelector();
        }

        private void OnDropArmor(Armor droppedArmor)
        {
            if (droppedArmor != null)
            {
                // Elements are matched by reference to the dropped armor. If none holds it, the
                // method returns before resizing or deactivating.
                var armorToRemove = _armorElements.FirstOrDefault(armorElement => armorElement.Armor == droppedArmor);
                if (armorToRemove == null) return;
                _armorElements.Remove(armorToRemove);
                Destroy(armorToRemove.gameObject);
            }
            UpdateSelector();
            // Leaving the active state goes through ToggleActivation, which unblocks in-game input
            // and clears every highlight.
            if (_active)
            {
                ToggleActivation();
            }
            UpdateUiOrder();
        }

        private void CheckActivation()
        {
            if (InputManagerC.GetButtonDown(Buttons.UseItem))
            {
                ToggleActivation();
            }
        }

        private void ToggleActivation()
        {
            // Entering blocks in-game input and highlights the first element. Leaving passes -1,
            // which matches no index, so every element is deselected.
            if (!_active)
            {
                CommonBlocker.Block(CommonBlocks.InputInGame);
                OnSelect(0);
            }
            else
            {
                CommonBlocker.Unblock(CommonBlocks.InputInGame);
                OnSelect(-1);
            }

            _active = !_active;
        }

        private void OnSelect(int selectedId)
        {
            // Selection is exclusive: each element learns whether its index equals selectedId. For
            // example, id 1 among three elements lights only the middle one.
            for (int i = 0; i < _armorElements.Count; i++)
            {
                _armorElements[i].SetSelection(i == selectedId);
            }
        }

        private void OnClick(int selectedId)
        {
            var elementArmor = _armorElements[selectedId].Armor;
            _listSelector.Refresh();
        }

        private void UpdateSelector()
        {
            _listSelector.ChangeAmount(_armorElements.Count);
        }

        private void CreateArmorElement(Armor armor)
        {
            GameObject go = Instantiate(_armorUiElementPrefab, _armorsContainer);
            go.name = "Created Armor - " + armor.Id;

            var armorElement = go.GetComponent<ArmorUiElement>();
            armorElement.Init(armor);
            _armorElements.Add(armorElement);
            // Re-sorting after every add keeps the order given by ArmorUiElement.CompareTo.
            // UpdateUiOrder then mirrors that order in the hierarchy.
            _armorElements.Sort(SortByArmorTypeAscending);
            UpdateUiOrder();
        }
        
        public int SortByArmorTypeAscending(ArmorUiElement armorElement1, ArmorUiElement armorElement2)
        {
            return armorElement1.CompareTo(armorElement2);
        }

        public void UpdateUiOrder()
        {
            for (int i = 0; i < _armorElements.Count; i++)
            {
                var element = _armorElements[i];
                // The sibling index follows the list index, so the on-screen order under the
                // container matches the sorted list. Only the first element gets its button flag
                // set to true.
                element.transform.SetSiblingIndex(i);
                element.SetButton(i == 0);
            }
        }

        private void Activate()
        {
            // Sets the flag directly, without the input block that ToggleActivation applies.
            _active = true;
        }
    }
}
