/*
 * Shows or hides the romb object; nothing else changes when SetActive is called.
 */
using UnityEngine;

namespace LordAmbermaze
{
    public class UpgradeUi: MonoBehaviour
    {
        public GameObject romb;

        public void SetActive(bool active)
        {
            romb.SetActive(active);
        }
    }
}
