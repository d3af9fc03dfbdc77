/*
 * Holds one save slot's state as a serializable object: current stats, room and position data, and
 * nested containers for armor, drops, items, slots, skills, statues and permanent effects. Items
 * keeps a count per id, with add, spend and comparator tests. RestorePersistent copies a chosen
 * subset from another save into this one.
 */
using System;
using System.Collections.Generic;
using WELSANIA.Core;
using WELSANIA.Core.Depot;
using LordAmbermaze.Consumables.Dropped;
using LordAmbermaze.Player.DeathBag;
using LordAmbermaze.Player.State;
using LordAmbermaze.Player.State.Slots;
using LordAmbermaze.Player.Statues;
using UnityEngine;
using UnityEngine.Scripting;

namespace LordAmbermaze.Depot {
    [Preserve, Serializable]
    public class DataS : BaseDataS
    {
        /// <summary>
        /// Field initializers are the values of a fresh save: 3 hit points, one estus, two arrows
        /// and two mana, with CurBiom and CurLevel at 0.
        /// </summary>
        public float CurHp = 3;
        public int Estus = 1, CurArrows = 2, CurMana = 2, CurBiom, CurLevel;

        public float OverHp;
        public float LevelPlayTime = 0;

        public string cur_location = "";

        public int roomId = -1;
        public int exitFromId = 1;
        public SerializableVector2 roomPos = new SerializableVector2(0f, 0f);
        public bool gatesOpened = true;
        
        public SerializableVector2 position;
        public SerializableVector2 lastLocalPosition;
        public SerializableVector2 lastTransitionDirection;
        public SerializableVector2 scenePos;
        public float playedTime;
        public int lastTransitionType;

        public Armors armors = new Armors();

        public DroppedConsumables DroppedConsumables = new DroppedConsumables();
        public DroppedDeathBag DroppedDeathBag = new DroppedDeathBag();

        public Items items = new Items();

        public SlotState SlotsState = new SlotState();
        public SkillsState SkillsState = new SkillsState();
        public StatuesState StatuesState = new StatuesState();
        public PermanentEffectsState PermanentEffectsState = new PermanentEffectsState();

        /// <summary>
        /// Estus is taken from the other save before the base restore runs, then Restore is called
        /// on the death bag with the other save's bag.
        /// </summary>
        public void RestorePersistent(DataS data)
        {
            Estus = data.Estus;
            base.RestorePersistent(data);
            DroppedDeathBag.Restore(data.DroppedDeathBag);
        }

        public void LooseLevelProgress()
        {
            LevelPlayTime = 0f;
        }
    }

    [Serializable]
    public class Items
    {
        public readonly Dictionary<int, int> items = new Dictionary<int, int>();
        
        public void Add(int id, int value)
        {
            if (items.TryGetValue(id, out var curValue))
                items[id] = curValue + value;
            else
                items.Add(id, value);
        }

        /// <summary>
        /// Spending from an id with no entry does nothing. A result below zero throws and leaves
        /// the count unchanged: 3 held and 5 spent throws, 3 held and 3 spent leaves 0.
        /// </summary>
        public void Subtract(int id, int value)
        {
            if (items.TryGetValue(id, out var curValue))
            {
                var resultValue = curValue - value;
                if (resultValue < 0) throw new Exception($"Not enough amount ({curValue}) to spend ({value}) of item id - {id}");
                items[id] = resultValue;
            }
        }

        /// <summary>
        /// Zero is always enough, even for an absent id; otherwise 4 held passes for 4 and fails
        /// for 5.
        /// </summary>
        public bool EnoughAmount(int id, int value)
        {
            if (value == 0) return true;
            return items.TryGetValue(id, out var curValue) && curValue >= value;
        }

        public int Get(int id)
        {
            items.TryGetValue(id, out var value);
            return value;
        }

        public void Clear()
        {
            items.Clear();
        }

        /// <summary>
        /// The key is the item id as text, and int.Parse throws on a non-numeric key. A missing id
        /// compares as 0, and any other comparator yields true.
        /// </summary>
        public bool Test(String key, int value, WELSANIA.Core.comparators comparator)
        {
            int resource_id = int.Parse(key);
            int cur_value = Get(resource_id);
            return comparator switch  {
                comparators.EQUAL => cur_value == value,
                comparators.GREATER_THAN_EQUAL => cur_value >= value,
                comparators.LESS_THAN => cur_value < value,
                _ => true
            };
        }
    }

    internal static class SerializationHints
    {
        static SerializationHints()
        {
        }
    }
}
