/*
 * Forwards visibility and fill calls to the IHeartChanger on the same GameObject, fetched once in
 * Awake, so a heart works with any implementation.
 */
using UnityEngine;

namespace LordAmbermaze.UI {
    public class HpHeart : MonoBehaviour {
        IHeartChanger _heartChanger;

        private void Awake() {
            _heartChanger = GetComponent<IHeartChanger>();
        }

        public void SetActive(bool active) {
            _heartChanger.SetActive(active);
        }

        public void SetAmount(float amount) {
            _heartChanger.SetAmount(amount);
        }
    }
}
