/*
 * Switches a whole array of GameObjects on or off together as one selection visual. Set, Select
 * and Deselect all go through the private SetActive loop.
 */
using UnityEngine;

namespace LordAmbermaze.UI.Skills
{
    public class SelectionMultiActive : MonoBehaviour, ISelection
    {
        [SerializeField] private GameObject[] _gameObjs;

        private void SetActive(bool active)
        {
            // There is no null check here, so every array slot must be assigned.
            foreach (var gameObject in _gameObjs)
            {
                gameObject.SetActive(active);
            }
        }

        public void Set(bool active)
        {
            SetActive(active);
        }
        public void Select()
        {
            SetActive(true);
        }

        public void Deselect()
        {
            SetActive(false);
        }
    }
}
