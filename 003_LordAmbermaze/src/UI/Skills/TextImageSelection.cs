/*
 * Shows selection by recoloring a text and showing an image, and reverses both on deselect; it
 * starts deselected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Skills
{
    public class TextImageSelection : MonoBehaviour, ISelection
    {
        [SerializeField] TextMeshProUGUI _textMesh;
        [SerializeField] Color _selectionColor;
        [SerializeField] Image _image;
        
        private Color _initColor;


        private void Awake()
        {
            if (_textMesh == null)
            {
                _textMesh = GetComponent<TextMeshProUGUI>();
            }

            // The text's color at Awake is stored and restored on every Deselect; _image has no
            // fallback and must be assigned.
            _initColor = _textMesh.color;
            Deselect();
        }
        
        public void Select()
        {
            _textMesh.color = _selectionColor;
            _image.enabled = true;
        }

        public void Deselect()
        {
            _textMesh.color = _initColor;
            _image.enabled = false;
        }
    }
}
