/*
 * Holds all carried armor of one ArmorType and tracks which piece is worn; only the worn piece's
 * effect is meant to stay registered with the ActiveEffectsManager. Init must run before any armor
 * is taken, because wearing and removing use the effects manager, the drop callback and the owning
 * ArmorManager. Each taken armor gets Remove as its break handler. A broken piece therefore leaves
 * the list, and if it was worn, the first remaining piece is worn in its place. Wearing, removing
 * and clearing raise an ArmorChange event suffixed with the type name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Player.ActiveEffects;
using UnityEngine;
using WELSANIA.Core;
using WELSANIA.Core.Depot;

namespace LordAmbermaze.Player.Armors
{
    public class ArmorCategory
    {
        public ArmorType ArmorType { get; }
        public List<Armor> ArmorsList { get; } = new List<Armor>();

        private int _capacity;
        private ActiveEffectsManager _effectsManager;
        public Armor WearedArmor;
        private event Action<Armor> _onDropArmor;
        private ArmorManager _manager;

        public ArmorCategory(ArmorType armorType, int capacity = 1)
        {
            ArmorType = armorType;
            _capacity = capacity;
        }

        public void Init(ActiveEffectsManager effectsManager, Action<Armor> onDropArmor, ArmorManager manager)
        {
            _effectsManager = effectsManager;
            _onDropArmor = onDropArmor;
            _manager = manager;
        }
        /// <summary>
        /// Returns the armor only when it became the worn piece. If something is already worn, the
        /// new piece is just carried and null is returned.
        /// </summary>
        public Armor TakeArmor(Armor armor, Vector2 localPosition)
        {
            armor.Init(Remove);
            ArmorsList.Add(armor);
            if (WearedArmor == null)
            {
                WearArmor(armor);
                return armor;
            }
            return null;
        }

        private void WearArmor(Armor armor)
        {
            WearedArmor = armor;
            _effectsManager.AddEffect(armor.Effect);
            EventManager.TriggerEvent($"{EventList.ArmorChange}:{ArmorType}");
        }

        internal void ReplaceArmor(int selectedId)
        {
            if (ArmorsList.Count == 0)
            {
                return;
            }

            // selectedId is a list index, not an armor Id, and must be within ArmorsList.
            Armor selectedArmor = ArmorsList[selectedId];
            if (WearedArmor != null)
            {
                // The old piece loses its effect and fires the drop callback and UI drop event,
                // but it stays in ArmorsList so it can be selected again.
                ClearArmor(WearedArmor);
                _manager.UiDropEvent(WearedArmor);
            }
            WearArmor(selectedArmor);
            _manager.UiGetEvent(WearedArmor);
        }

        public void DropArmor(Armor armor, Vector2 localPosition)
        {
            // Remove may put the first remaining piece on; afterwards the dropped armor is spawned
            // in the world at the given position.
            Remove(armor);
            ArmorCreator.Instance.Create(armor, localPosition);
        }

        public Armor GetCurrentArmor()
        {
            return WearedArmor;
        }

        public void ClearAll()
        {
            foreach (var armor in ArmorsList)
            {
                ClearArmor(armor);
            }

            if (WearedArmor != null)
            {
                ClearArmor(WearedArmor);
                WearedArmor = null;
            }

            ArmorsList.Clear();
            EventManager.TriggerEvent($"{EventList.ArmorChange}:{ArmorType}");
        }

        private void ClearArmor(Armor armor)
        {
            _effectsManager.RemoveEffect(armor.Effect);
            _onDropArmor?.Invoke(armor);
        }

        private void Remove(Armor armor)
        {
            // Clearing the worn slot first lets the check below choose a replacement. For example,
            // with list [A, B] and A worn, removing A wears B.
            if (WearedArmor == armor)
            {
                WearedArmor = null;
            }
            ArmorsList.Remove(armor);
            _effectsManager.RemoveEffect(armor.Effect);
            _onDropArmor?.Invoke(armor);
            if (WearedArmor == null && ArmorsList.Count > 0)
            {
                WearArmor(ArmorsList.First());
                _manager.UiGetEvent(WearedArmor);
            }
            EventManager.TriggerEvent($"{EventList.ArmorChange}:{ArmorType}");
        }

        public void Save(List<ArmorData> armorsList)
        {
            if (WearedArmor != null)
            {
                // The worn piece goes first, ahead of the carried pieces.
                armorsList.Add((ArmorData)WearedArmor);
            }

            foreach (var armor in ArmorsList)
            {
                // The worn piece itself was already written above.
                if (armor != WearedArmor)
                {
                    armorsList.Add((ArmorData)armor);
                }
            }
        }

        public void ChangeMaxDurability()
        {
            // Recomputes the maximum for every carried piece, worn or not, and each piece notifies
            // its own listener.
            foreach (var armor in ArmorsList)
            {
                armor.ChangeMaxDurability();
            }
        }

        public void RepairAll()
        {
            foreach (var armor in ArmorsList)
            {
                armor.Repair();
            }
        }
    }
}
