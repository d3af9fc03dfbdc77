/*
 * IHeartChanger on a single UI Image: SetActive toggles Image.enabled, and SetAmount sets
 * fillAmount, which Unity keeps between 0 and 1.
 */
using UnityEngine;

namespace LordAmbermaze.UI {
    public class HeartChanger : MonoBehaviour, IHeartChanger {
        [SerializeField]
        UnityEngine.UI.Image _renderer;

        public void SetActive(bool active) {
            _renderer.enabled = active;
        }

        public void SetAmount(float amount) {
            _renderer.fillAmount = amount;
        }
    }
}
