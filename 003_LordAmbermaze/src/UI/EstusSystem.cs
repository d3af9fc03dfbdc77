/*
 * Shows the estus count as text and activates exactly one fill image chosen by how full the flask
 * is. It refreshes at Start, on UpdateMaxEstus, on ScreenShow, and on EstusRestored, which also
 * fires the animator's "show" trigger. If estus is inactive at Start, the panel stays hidden until
 * "counters:P::estus_active" slides it in.
 */
using WELSANIA.Core;
using DG.Tweening;
using UnityEngine;
using TMPro;

namespace LordAmbermaze.UI {
    public class EstusSystem : MonoBehaviour {
        [SerializeField]
        GameObject[] _estusFills;

        [SerializeField]
        GameObject _panel;

        [SerializeField]
        TextMeshProUGUI _textMesh;

        [SerializeField]
        Animator _animator;

        void Start() {
            UpdateEstus();
            EventManager.StartListening("UpdateMaxEstus", UpdateEstus);
            EventManager.StartListening(Core.EventList.ScreenShow, UpdateEstus);
            EventManager.StartListening(Core.EventList.EstusRestored, RestoreEstus);

            if (!Player.PlayerState.IsEstusActive()) {
                _panel.SetActive(false);
                EventManager.StartListening("counters:P::estus_active", OnEstusActivate);
            }
        }

        void RestoreEstus() {
            _animator.SetTrigger("show");
            UpdateEstus();
        }

        void OnEstusActivate() {
            var panel = _panel.GetComponent<RectTransform>();
            // Starts at x = -270 so the tween below slides the panel to anchored x 0.
            panel.localPosition = new Vector3(-270, 0);
            _panel.SetActive(true);

            Sequence s = DOTween.Sequence();
            // Waits half a second before the one-second InOutCubic slide.
            s.PrependInterval(0.5f);

            s.Append(
                panel
                .DOAnchorPosX(0, 1)
                .SetEase(Ease.InOutCubic)
            );

            EventManager.StopListening("counters:P::estus_active", OnEstusActivate);
        }

        int GetEstusFill() {
            int current = Player.PlayerState.CurrentEstus;
            int max = Player.PlayerState.MaxEstus;
            // Maps the current/max ratio onto fill indices 0..Length-1, rounding up. With 4 fills,
            // current 2 and max 5: ceil(2/5 * 3) = ceil(1.2) = 2. Empty gives 0, full gives the
            // last index, and any nonzero amount is at least index 1.
            return (int)Mathf.Ceil((float)current / (float)max * (_estusFills.Length - 1));
        }

        public void UpdateEstus() {
            int fragments = GetEstusFill();
            _textMesh.text = Player.PlayerState.CurrentEstus.ToString();

            for (int i = 0; i < _estusFills.Length; i++) {
                GameObject estusFill = _estusFills[i];
                // Only the image whose index equals the computed fill stays active; all others are
                // turned off.
                estusFill.SetActive(fragments == i);
            }
        }
    }
}
