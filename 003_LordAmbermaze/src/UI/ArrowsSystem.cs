/*
 * Shows the player's current arrow count as text. The text is refreshed on
 * PlayerState.OnArrowsChange while the component is enabled, and on the UpdateMaxArrows and
 * ArrowsRestored events. If arrows are inactive at Start, the panel stays hidden until the first
 * "counters:BowStrike" event.
 */
using WELSANIA.Core;
using DG.Tweening;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI {
    public class ArrowsSystem : MonoBehaviour {
        [SerializeField]
        GameObject _panel;

        [SerializeField]
        TextMeshProUGUI _textMesh;

        private void OnEnable() {
            // Paired with the removal in OnDisable, so a disabled or destroyed panel gets no arrow
            // updates.
            Player.PlayerState.OnArrowsChange += UpdateArrows;
        }
        private void OnDisable() {
            Player.PlayerState.OnArrowsChange -= UpdateArrows;
        }

        void Start() {
            UpdateArrows();
            EventManager.StartListening("UpdateMaxArrows", UpdateArrows);
            EventManager.StartListening(Core.EventList.ArrowsRestored, UpdateArrows);

            if (!Player.PlayerState.IsArrowsActive()) {
                _panel.SetActive(false);
                EventManager.StartListening("counters:BowStrike", OnArrowsActivate);
            }
        }

        void OnArrowsActivate() {
            _panel.SetActive(true);
            // One-shot: the panel is revealed once and the listener is dropped.
            EventManager.StopListening("counters:BowStrike", OnArrowsActivate);
        }

        public void UpdateArrows() {
            _textMesh.text = Player.PlayerState.CurrentArrows.ToString();
        }
    }
}
