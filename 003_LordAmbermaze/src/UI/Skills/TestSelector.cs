/*
 * Shows selection by turning a border image white when selected and gray otherwise, starting
 * deselected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Skills
{
    public class TestSelector : MonoBehaviour, ISelection
    {
        [SerializeField] Image _border;
        

        private void Awake()
        {
            // Falls back to the Image on this object when no border is assigned.
            if (_border == null)
            {
                _border = GetComponent<Image>();
            }
            Deselect();
        }
        public void Select()
        {
            _border.color = Color.white;
        }

        public void Deselect()
        {
            _border.color = Color.gray;
        }
    }
}
