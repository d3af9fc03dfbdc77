/*
 * Builds one ManaPoint prefab instance per point of max mana under _manasContainer and reflects
 * current mana across them. Start creates MaxMana points. The UpdateMaxMana event adds instances
 * when the maximum grows and deactivates containers past the maximum, but it never destroys any.
 * PlayerState.OnManaChange refreshes the points while the component is enabled.
 */
using WELSANIA.Core;
using System.Collections.Generic;
using UnityEngine;

namespace LordAmbermaze.UI {
    public class ManaSystem : MonoBehaviour {
        [SerializeField]
        GameObject _manaPrefab;

        [SerializeField]
        Transform _manasContainer;

        /// <summary>
        /// Kept in step with _manas: CreateMana appends to both, so index i in each list is the
        /// same instance.
        /// </summary>
        private readonly List<GameObject> _manaContainers = new List<GameObject>();
        private readonly List<ManaPoint> _manas = new List<ManaPoint>();

        private void OnEnable() {
            Player.PlayerState.OnManaChange += UpdateManas;
        }
        private void OnDisable() {
            Player.PlayerState.OnManaChange -= UpdateManas;
        }

        void Start() {
            InitManas();
            EventManager.StartListening("UpdateMaxMana", OnUpdateMaxMana);
        }

        public void CreateMana() {
            var container = Instantiate(_manaPrefab, _manasContainer);
            _manaContainers.Add(container);

            var mana = container.GetComponent<ManaPoint>();
            _manas.Add(mana);
        }

        void InitManas() {
            int max = Player.PlayerState.MaxMana;
            for (int i = 0; i < max; i++) {
                CreateMana();
            }

            UpdateManaPoints();
            UpdateManas();
        }

        void OnUpdateMaxMana() {
            // A negative diff creates nothing; the surplus points are then hidden by UpdateMaxMana
            // instead of being removed.
            int diff = Player.PlayerState.MaxMana - _manas.Count;
            if (diff > 0) {
                for (int i = 0; i < diff; i++) {
                    CreateMana();
                }
            }
            UpdateManaPoints();
            UpdateMaxMana();
            UpdateManas();
        }

        void UpdateMaxMana() {
            var max = Player.PlayerState.MaxMana;
            for (int i = 0; i < _manaContainers.Count; i++) {
                var container = _manaContainers[i];
                bool active = max > i;
                container.SetActive(active);
            }
        }

        public void UpdateManas() {
            int count = _manas.Count;
            var curMana = Player.PlayerState.CurrentMana;
            // Worked example with current mana 2.5 and 4 points: points 0 to 2 are active because
            // 2.5 > i, point 2 gets amount 0.5, the others get 1, and point 3 is inactive. With
            // exactly 2, point 2 is inactive and gets amount 0.
            float floorCurMana = Mathf.Floor(curMana);

            for (int i = 0; i < count; i++) {
                ManaPoint mana = _manas[i];
                bool active = curMana > i;
                float amount = 1;
                if (Mathf.Approximately(floorCurMana, i)) {
                    amount = curMana - floorCurMana;
                }

                mana.SetActive(active);
                mana.SetAmount(amount);
            }
        }

        void UpdateManaPoints() {
            for (int i = 0; i < _manas.Count; i++) {
                // Reorders the hierarchy to match list order, so the layout shows the points in
                // the same order the index loop fills them.
                _manas[i].transform.SetSiblingIndex(i);
            }
        }
    }
}
