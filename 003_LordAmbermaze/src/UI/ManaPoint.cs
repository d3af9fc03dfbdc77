/*
 * Forwards SetActive to the IHeartChanger fetched in Awake, but its SetAmount leaves the changer
 * untouched, so fractional mana changes nothing visible.
 */
using UnityEngine;

namespace LordAmbermaze.UI {
    public class ManaPoint : MonoBehaviour {
        IHeartChanger _manaChanger;

        private void Awake() {
            _manaChanger = GetComponent<IHeartChanger>();
        }

        public void SetActive(bool active) {
            _manaChanger.SetActive(active);
        }

        public void SetAmount(float amount) {
        }
    }
}
