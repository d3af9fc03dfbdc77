/*
 * Shows a profile resource amount with its icon, hides both when the amount is not positive, and
 * updates them on the resource's event.
 */
using WELSANIA.Core;
using LordAmbermaze.Depot;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LordAmbermaze.UI.Resources
{
    public class ResUI : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI _textMesh;
        [SerializeField] Image image;
        [SerializeField] string resType;

        private void Start()
        {
            UpdateResource();
            EventManager.StartListening("resource:" + resType, UpdateResource);
        }

        private void UpdateResource()
        {
            float amount = Storage.Instance.get(StorageType.Profile, resType);
            _textMesh.text = $"{amount}";
            // Both icon and text are hidden at zero or below, so an empty resource leaves nothing
            // on screen.
            image.enabled = amount > 0;
            _textMesh.enabled = amount > 0;
        }
    }
}
