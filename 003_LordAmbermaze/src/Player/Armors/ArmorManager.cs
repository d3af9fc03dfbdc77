/*
 * Owns the player's equipped armor, split into one category per ArmorType, and moves pieces
 * between those categories, the effects manager and persistent storage. Taking armor goes through
 * a category, which hands back any displaced piece, and is then recorded in Storage; saved armor
 * is rebuilt from Storage after clearing. Subscriptions made in the constructor save before a game
 * save, recompute durability caps, and reload after death.
 */
using WELSANIA.Core;
using WELSANIA.Core.Depot;
using LordAmbermaze.Core;
using LordAmbermaze.Depot;
using LordAmbermaze.Level;
using static LordAmbermaze.Player.State.GameMaster;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public class ArmorManager
    {
        private readonly ActiveEffects.ActiveEffectsManager _effectsManager;
        public List<ArmorCategory> ArmorCategories { get; }

        public event Action OnActivate;
        public event Action<Armor> OnTakeArmor;
        public event Action<Armor> OnDropArmor;

        public ArmorManager(ActiveEffects.ActiveEffectsManager effectsManager)
        {
            // GetCategory uses First, so an ArmorType absent from this list makes Get and
            // TakeArmor throw InvalidOperationException.
            ArmorCategories = new List<ArmorCategory>
            {
                new(ArmorType.amulet, 1),
                new(ArmorType.ring, 1),
                new(ArmorType.boots, 1),
                new(ArmorType.potion, 1)
            };
            _effectsManager = effectsManager;
            foreach (var category in ArmorCategories)
                category.Init(effectsManager, (armor) => OnDropArmor?.Invoke(armor), this);

            EventManager.StartListening(CommonEventList.BeforeSave, Save);
            EventManager.StartListening(EventList.ChangeMaxDurability, ChangeMaxDurability);
            EventManager.StartListening(CommonEventList.ReloadAfterDeath, Reload);
        }

        public void UiGetEvent(Armor armor)
        {
            if (armor != null)
                OnTakeArmor?.Invoke(armor);
        }

        public void UiDropEvent(Armor armor)
        {
            if (armor != null)
                OnDropArmor?.Invoke(armor);
        }

        public void Reload()
        {
            // Clearing first keeps a reload from stacking saved pieces on top of those already
            // worn.
            ClearAll();
            Load();
        }

        public void ClearAll()
        {
            foreach (var category in ArmorCategories)
                category.ClearAll();
        }

        public void Save()
        {
            var armorData = Storage.Instance.DataS.armors.DressedArmors;
            // The stored list is emptied before the categories append their current pieces, so it
            // holds only what is worn now.
            armorData.Clear();
            foreach (var category in ArmorCategories)
                category.Save(armorData);
        }

        public void Load()
        {
            var data = Storage.Instance.DataS.armors.DressedArmors;
            foreach (var armorData in data)
            {
                var armor = new Armor(ArmorConfigs.Instance.GetConfig(armorData.Id), armorData.Durability);
                // Vector2.zero is passed as the position, and this path also records a take in
                // Storage through RecordTakeArmor.
                TakeArmor(armor, Vector2.zero);
            }
        }

        public Armor Get(ArmorType armorType)
        {
            var category = GetCategory(armorType);
            return category.GetCurrentArmor();
        }

        public ArmorCategory GetCategory(ArmorType armorType)
        {
            return ArmorCategories.First(category => category.ArmorType == armorType);
        }

        public void TakeArmor(int armorId)
        {
            // Builds a piece at the config's full Durability, placed at the player's next
            // position.
            var localPosition = BattleGround.PlayerNextPos;
            var config = ArmorConfigs.Instance.GetConfig(armorId);
            var armor = new Armor(config, config.Durability);
            TakeArmor(armor, localPosition);
        }

        public void TakeArmor(Armor armor, Vector2 localPosition)
        {
            var category = GetCategory(armor.ArmorType);
            // Durability is checked against its cap before the category equips the piece.
            armor.CheckMaxDurability();
            var oldArmor = category.TakeArmor(armor, localPosition);
            RecordTakeArmor(armor, localPosition);
            // The event carries the displaced piece, not the newly taken one, and fires only when
            // a piece was swapped out.
            if (oldArmor != null)
                OnTakeArmor?.Invoke(oldArmor);

            ArmorNotification.Instance?.OnEvent(armor);
        }

        private void RecordTakeArmor(Armor armor, Vector2 position)
        {
            // Skipped when no LevelManager instance exists; otherwise the item is stored with the
            // current room position.
            if (LevelManager.Instance == null) return;
            var roomPosition = LevelManager.Instance.CurRoomPosition;
            var itemPosition = new ItemPosition(roomPosition, position);
            Storage.Instance.Take(new ArmorData(armor.Id, armor.Durability), itemPosition);
        }

        private void SaveDropPosition(Armor armor, Vector2 position)
        {
            // Counterpart of RecordTakeArmor that records a drop at the given position in the
            // current room.
            var roomPosition = LevelManager.Instance.CurRoomPosition;
            var itemPosition = new ItemPosition(roomPosition, position);
            Storage.Instance.Drop(new ArmorData(armor.Id, armor.Durability), itemPosition);
        }

        public void RepairAll()
        {
            foreach (var category in ArmorCategories)
                category.RepairAll();
        }

        public void ChangeMaxDurability()
        {
            foreach (var category in ArmorCategories)
                category.ChangeMaxDurability();
        }
    }
}
