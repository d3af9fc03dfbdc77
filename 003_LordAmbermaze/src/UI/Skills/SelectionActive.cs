/*
 * Shows or hides one assigned GameObject as a selection highlight. Every method returns without
 * effect when no object is assigned, or when Unity treats the object as destroyed.
 */
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    public class SelectionActive : MonoBehaviour, ISelection
    {
        [SerializeField] private GameObject _gameObj;

        private void Awake()
        {
        }

        public void Select()
        {
            if (_gameObj == null)
                return;
            _gameObj.SetActive(true);
        }

        public void Deselect()
        {
            if (_gameObj == null)
                return;
            _gameObj?.SetActive(false);
        }

        /// <summary>
        /// Set(true) has the same effect as Select, and Set(false) the same as Deselect.
        /// </summary>
        public void Set(bool selected)
        {
            if (_gameObj == null)
                return;
            _gameObj?.SetActive(selected);
        }
    }
}
