/*
 * Draws the player's hp as hearts under one container. The hearts are built once in Start from
 * MaxHp, and over-hp hearts are added as they are needed. UpdateHearts runs at Start and on every
 * PlayerState.OnHpChange, reading CurrentHp and OverHp again each time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.UI {
    public class HpSystem : MonoBehaviour {
        [SerializeField]
        GameObject _heartPrefab;

        [SerializeField]
        GameObject _overHpHeartPrefab;

        [SerializeField]
        Transform _heartsContainer;

        private readonly List<HpHeart> _hearts = new List<HpHeart>();
        private readonly List<HpHeart> _overHpHearts = new List<HpHeart>();

        private void OnEnable() {
            Player.PlayerState.OnHpChange += UpdateHearts;
        }
        private void OnDisable() {
            Player.PlayerState.OnHpChange -= UpdateHearts;
        }

        void Start() {
            // The heart count is set only here, so a later MaxHp change adds no hearts.
            for (int i = 0; i < Player.PlayerState.MaxHp; i++) {
                _hearts.Add(Instantiate(_heartPrefab, _heartsContainer).GetComponent<HpHeart>());
            }
            UpdateHearts();
        }

        /// <summary>
        /// Example with curHp = 2.5: hearts 0 and 1 are full, heart 2 is active at 0.5, and
        /// higher hearts are inactive.
        /// </summary>
        public void UpdateHearts() {
            var curHp = Player.PlayerState.CurrentHp;
            float floorCurHp = Mathf.Floor(curHp);

            for (int i = 0; i < _hearts.Count; i++) {
                float amount = 1;
                // Only the heart whose index equals floor(curHp) is partly filled. With curHp = 3
                // exactly, heart 3 gets amount 0 and is also inactive, since 3 > 3 fails.
                if (Mathf.Approximately(floorCurHp, i)) {
                    amount = curHp - floorCurHp;
                }

                _hearts[i].SetActive(curHp > i);
                _hearts[i].SetAmount(amount);
            }

            // The over-hp hearts follow the hp hearts, one more for each started point of over-hp.
            var overHp = Player.PlayerState.OverHp;
            // This list only grows; hearts beyond the current over-hp are hidden. For example, if
            // overHp drops from 1.5 to 0, both hearts stay in the list but go inactive.
            while (_overHpHearts.Count < overHp) {
                _overHpHearts.Add(Instantiate(_overHpHeartPrefab, _heartsContainer).GetComponent<HpHeart>());
            }
            for (int i = 0; i < _overHpHearts.Count; i++) {
                _overHpHearts[i].SetActive(overHp > i);
                _overHpHearts[i].SetAmount(Mathf.Clamp01(overHp - i));
            }
        }
    }
}
