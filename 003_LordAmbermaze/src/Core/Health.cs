using System;
using UnityEngine;

namespace LordAmbermaze.Core
{
    /// <summary>
    /// Hit points of a monster or an object. While it has a shield, each hit takes one shield point
    /// instead of health.
    /// </summary>
    public class Health : MonoBehaviour, IHealth
    {
        [SerializeField]
        private int _maxHealth = 3;
        [SerializeField]
        private GameObject _hearts;

        private IHealthUI _healthUI;
        private IShield _shield;

        public float CurrentHealth { get; private set; }
        public int MaxHealth => _maxHealth;

        public event Action OnChangeHp;

        private void Awake()
        {
            CurrentHealth = MaxHealth;
        }

        /// <summary>
        /// Starts full. The display and the shield are looked up under parentTransform; the shield's
        /// pips are placed after MaxHealth hearts.
        /// </summary>
        public void Init(Transform parentTransform)
        {
            CurrentHealth = MaxHealth;
            _healthUI = parentTransform.GetComponentInChildren<IHealthUI>();
            _shield = parentTransform.GetComponentInChildren<IShield>();
            _shield?.Init(parentTransform, MaxHealth);

            _healthUI?.Init(MaxHealth);
            _healthUI?.UpdateHP(CurrentHealth);
        }

        /// <summary>
        /// A negative amount is damage. Returns the health left, clamped to 0..MaxHealth; a hit the
        /// shield takes leaves it as it was.
        /// </summary>
        public float ChangeHealth(float amount, bool ignoreShield = false)
        {
            if (amount < 0 && !ignoreShield && _shield != null && _shield.TrySpendShield(1))
            {
                return CurrentHealth;
            }

            CurrentHealth = Mathf.Clamp(CurrentHealth + amount, 0, MaxHealth);
            _healthUI?.UpdateHP(CurrentHealth);
            OnChangeHp?.Invoke();
            return CurrentHealth;
        }

        public void Kill()
        {
            ChangeHealth(-CurrentHealth, true);
        }

        public void Hide()
        {
            _healthUI?.Hide();
            if (_hearts != null)
            {
                _hearts.SetActive(false);
            }
        }
    }
}
