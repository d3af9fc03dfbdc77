/*
 * IHeartChanger spread over several images: SetActive enables or disables every image in
 * _renderers, while SetAmount changes only the fill of the separate fillImage field.
 */
using UnityEngine;

namespace LordAmbermaze.UI {
    public class HeartChangerMulti : MonoBehaviour, IHeartChanger {
        [SerializeField]
        UnityEngine.UI.Image fillImage;

        [SerializeField]
        UnityEngine.UI.Image[] _renderers;

        public void SetActive(bool active) {
            foreach (var item in _renderers) {
                item.enabled = active;
            }
        }

        public void SetAmount(float amount) {
            fillImage.fillAmount = amount;
        }
    }
}
