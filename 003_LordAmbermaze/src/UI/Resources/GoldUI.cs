/*
 * Shows the profile's amount of one resource, gold by default, and updates it when that resource's
 * event fires.
 */
using WELSANIA.Core;
using LordAmbermaze.Depot;
using TMPro;
using UnityEngine;

namespace LordAmbermaze.UI.Resources
{
    public class GoldUI : MonoBehaviour
    {
        [SerializeField] string _resName = ResType.Gold;
        [SerializeField] TextMeshProUGUI _textMesh;

        private void Start()
        {
            UpdateGold();
            // The text is set once here so it is correct before the first event arrives.
            EventManager.StartListening("resource:" + _resName, UpdateGold);
        }

        private void UpdateGold()
        {
            _textMesh.text = Storage.Instance.get(StorageType.Profile, _resName).ToString();
        }
    }
}
