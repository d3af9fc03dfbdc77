/*
 * Tracks a player's shield points, capped at a serialized maximum, and mirrors changes to an
 * optional IShieldUI found under the given parent. Init runs first, filling the shield and
 * building the UI; ChangeShield then clamps, redraws and raises OnChangeShield.
 */
using System;
using UnityEngine;
using LordAmbermaze.Core;

namespace LordAmbermaze.Player.State
{
    public class Shield : MonoBehaviour, IShield
    {
        [SerializeField]
        int _maxShield = 2;

        public int CurrentShield { get; private set; }
        public int MaxShield { get; private set; }

        IShieldUI _shieldUI;

        public event Action OnChangeShield;

        public void Init(Transform parentTransform, int maxHp)
        {
            _shieldUI = parentTransform.GetComponentInChildren<IShieldUI>();
            MaxShield = _maxShield;
            CurrentShield = MaxShield;

            // With no UI found the shield still works, since every later UI call uses the
            // null-conditional operator.
            if (_shieldUI == null) return;
            
            
            _shieldUI.Init(MaxShield, maxHp);
            _shieldUI.UpdateShield(CurrentShield);

            
        }
        public void Kill()
        {
            // Only the display drops to zero; CurrentShield keeps its value.
            _shieldUI?.UpdateShield(0);
            OnChangeShield?.Invoke();
        }
        public bool TrySpendShield(int amount)
        {
            if (CurrentShield <= 0) return false;

            ChangeShield(-1);
            return true;
        }
        public int ChangeShield(int amount)
        {
            // Clamping keeps the value in 0..MaxShield: at 2 of 2, +1 stays 2 and -3 gives 0.
            CurrentShield = Mathf.Clamp(CurrentShield + amount, 0, MaxShield);

            _shieldUI?.UpdateShield(CurrentShield);
            OnChangeShield?.Invoke();
            return CurrentShield;
        }

        public void Hide()
        {
            _shieldUI?.Hide();
        }
    }
}
