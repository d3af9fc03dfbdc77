/*
 * Shows selection by switching a text to a chosen color and back, starting deselected.
 */
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    public class TextSelection : MonoBehaviour, ISelection
    {
        [SerializeField] TextMeshProUGUI _textMesh;
        [SerializeField] private Color _selectionColor;
        
        private Color _initColor;


        private void Awake()
        {
            // Uses the TextMeshProUGUI on this object when none is assigned; its color at Awake
            // becomes the deselected color.
            if (_textMesh == null)
            {
                _textMesh = GetComponent<TextMeshProUGUI>();
            }

            _initColor = _textMesh.color;
            Deselect();
        }
        
        public void Select()
        {
            _textMesh.color = _selectionColor;
        }

        public void Deselect()
        {
            _textMesh.color = _initColor;
        }
    }
}
