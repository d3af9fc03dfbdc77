using System;
using LordAmbermaze.Core;
using LordAmbermaze.Core.Enums;
using LordAmbermaze.Depot;
using UnityEngine;
using WELSANIA.Core;

namespace LordAmbermaze.Player
{
    /// <summary>
    /// The hero's vitals. Hp, over-hp, mana, estus and arrows are read from and written to the save
    /// data, so a rollback of the save rolls them back too; the skill locks and the confusion last
    /// only for the session.
    /// </summary>
    public static class PlayerState
    {
        public const float MaxHp = 3f;
        private const int DefaultMaxMana = 2;
        private const int DefaultMaxEstus = 1;
        private const int MaxArrows = 2;
        private const string MaxEstusKey = "MaxEstus";
        private const string EstusActiveKey = "P::estus_active";

        private static bool _manaDisabled;
        private static bool _arrowsDisabled;
        private static bool _bombsDisabled;

        public static event Action OnHpChange;
        public static event Action OnManaChange;
        public static event Action OnArrowsChange;
        private static event Action OnBombsChange;

        private static DataS Data => Storage.Instance.DataS;

        public static Vector2 PlayerLastPos { get; set; }

        public static float CurrentHp
        {
            get => Data.CurHp;
            set
            {
                Save(hp: Mathf.Clamp(value, 0f, MaxHp));
                OnHpChange?.Invoke();
            }
        }

        public static bool FullHp => CurrentHp >= MaxHp;

        public static float OverHp => Data.OverHp;

        public static int CurrentMana
        {
            get => Data.CurMana;
            set
            {
                Save(mana: Mathf.Clamp(value, 0, MaxMana));
                OnManaChange?.Invoke();
            }
        }

        public static int MaxMana => DefaultMaxMana;
        public static bool CouldUseMana => !_manaDisabled;

        public static int CurrentEstus => Data.Estus;

        /// <summary>
        /// Raised by the witch's upgrades; a save without upgrades has one flask.
        /// </summary>
        public static int MaxEstus => Mathf.Max(DefaultMaxEstus, (int)Storage.Instance.get(MaxEstusKey));

        public static int CurrentArrows => Data.CurArrows;
        public static bool CouldUseArrows => !_arrowsDisabled;

        public static bool CouldUseBombs => !_bombsDisabled;
        public static bool IsBombsInfinity { get; set; }

        public static bool IsConfused { get; private set; }

        public static void AddOverHp(float amount)
        {
            Save(overHp: Data.OverHp + amount);
            OnHpChange?.Invoke();
        }

        public static bool HaveMana(int amount)
        {
            return CouldUseMana && CurrentMana >= amount;
        }

        public static bool TrySpendMana(int amount)
        {
            if (!HaveMana(amount))
                return false;

            CurrentMana -= amount;
            return true;
        }

        public static void EnableMana() => SetManaDisabled(false);
        public static void DisableMana() => SetManaDisabled(true);

        private static void SetManaDisabled(bool disabled)
        {
            _manaDisabled = disabled;
            EventManager.TriggerEvent(EventList.ManaDisablerChange);
            OnManaChange?.Invoke();
        }

        /// <summary>
        /// Estus is unlocked by the "P::estus_active" counter.
        /// </summary>
        public static bool IsEstusActive()
        {
            return Storage.Instance.IsSet(EstusActiveKey);
        }

        public static bool TrySpendEstus()
        {
            if (CurrentEstus <= 0)
                return false;

            Save(estus: CurrentEstus - 1);
            return true;
        }

        /// <summary>
        /// Refills the flasks; with notify, EstusRestored is raised when a flask was actually
        /// refilled.
        /// </summary>
        public static void RestoreEstus(bool notify = false)
        {
            if (CurrentEstus >= MaxEstus)
                return;

            Save(estus: MaxEstus);
            if (notify)
                EventManager.TriggerEvent(EventList.EstusRestored);
        }

        /// <summary>
        /// The arrows counter is shown once the bow has been used.
        /// </summary>
        public static bool IsArrowsActive()
        {
            return Storage.Instance.IsSet(CommonCounters.BowStrike);
        }

        /// <summary>
        /// SpendArrow is raised once per arrow.
        /// </summary>
        public static bool TrySpendArrows(int amount)
        {
            if (!CouldUseArrows || CurrentArrows < amount)
                return false;

            Save(arrows: CurrentArrows - amount);
            for (int i = 0; i < amount; i++)
                EventManager.TriggerEvent(EventList.SpendArrow);
            OnArrowsChange?.Invoke();
            return true;
        }

        public static void RestoreArrows()
        {
            Save(arrows: MaxArrows);
            EventManager.TriggerEvent(EventList.ArrowsRestored);
            OnArrowsChange?.Invoke();
        }

        public static void EnableArrowsSkills() => SetArrowsDisabled(false);
        public static void DisableArrowsSkills() => SetArrowsDisabled(true);

        private static void SetArrowsDisabled(bool disabled)
        {
            _arrowsDisabled = disabled;
            OnArrowsChange?.Invoke();
        }

        public static void EnableBombSkills() => SetBombsDisabled(false);
        public static void DisableBombSkills() => SetBombsDisabled(true);

        private static void SetBombsDisabled(bool disabled)
        {
            _bombsDisabled = disabled;
            OnBombsChange?.Invoke();
        }

        public static void EnablePlayerConfuse() => SetConfused(true);
        public static void DisablePlayerConfuse() => SetConfused(false);

        private static void SetConfused(bool confused)
        {
            IsConfused = confused;
            EventManager.TriggerEvent(EventList.ConfuseChange);
        }

        public static void SubscribeManaChange(Action action) => OnManaChange += action;
        public static void UnsubscribeManaChange(Action action) => OnManaChange -= action;
        public static void SubscribeArrowsChange(Action action) => OnArrowsChange += action;
        public static void UnsubscribeArrowsChange(Action action) => OnArrowsChange -= action;
        public static void SubscribeBombsChange(Action action) => OnBombsChange += action;
        public static void UnsubscribeBombsChange(Action action) => OnBombsChange -= action;

        /// <summary>
        /// Player-state conditions (skill locks and the like) are kept as counters.
        /// </summary>
        public static bool Test(string key, float value, comparators comparator)
        {
            return Data.counters.Test(key, value, comparator);
        }

        /// <summary>
        /// Writes the vitals to the save data before it is rolled back to the checkpoint, which
        /// carries the estus over.
        /// </summary>
        public static void PushToCheckpoint()
        {
            Save();
        }

        /// <summary>
        /// After a death and the rollback of the save: the given estus, hp at percent of the
        /// maximum (at least one heart) and no over-hp; mana and arrows are those of the restored
        /// save.
        /// </summary>
        public static void OnRestart(int estus, int percent)
        {
            Save(hp: Mathf.Max(1f, Mathf.Ceil(MaxHp * percent / 100f)), overHp: 0f, estus: estus);
            OnHpChange?.Invoke();
            OnManaChange?.Invoke();
            OnArrowsChange?.Invoke();
        }

        private static void Save(float? hp = null, int? mana = null, float? overHp = null, int? estus = null, int? arrows = null)
        {
            var data = Data;
            Storage.Instance.SavePlayerState(hp ?? data.CurHp, mana ?? data.CurMana, overHp ?? data.OverHp,
                estus ?? data.Estus, arrows ?? data.CurArrows);
        }
    }
}
