/*
 * IToggle backed by one Image: Activate and Deactivate both route through Set, which shows or
 * hides the image by toggling Image.enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Toggles {
    public class ImageToggle : MonoBehaviour, IToggle {
        [SerializeField]
        private Image _image;

        public void Activate() {
            Set(true);
        }
        public void Deactivate() {
            Set(false);
        }
        public void Set(bool selected) {
            _image.enabled = selected;
        }
    }
}
