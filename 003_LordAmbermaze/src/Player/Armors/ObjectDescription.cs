/*
 * Shows a floating description while the player is near this object, driven by an IDetector's
 * enter and exit callbacks and routed through DescriptionUIManager. The text getter is passed on,
 * so the text is evaluated when shown rather than when set.
 */
using LordAmbermaze.Core;
using LordAmbermaze.Detectors;
using System;
using UnityEngine;

namespace LordAmbermaze.Player.Armors
{
    public class ObjectDescription : MonoBehaviour
    {
        private string _descriptionKey;
        private IDetector _detector;
        private DescriptionUIManager _uiManager;
        private Func<string> _strGetter;
        private void Start()
        {
            _uiManager = DescriptionUIManager.Instance;
            _detector = GetComponent<IDetector>();
            _detector.Init(OnPlayerEnter, OnPlayerExit);
        }

        public void SetText(Func<string> strGetter)
        {
            _strGetter = strGetter;
            _descriptionKey = _strGetter();
        }

        private void OnPlayerEnter()
        {
            _uiManager.ShowDescription(transform, _strGetter);
        }

        private void OnPlayerExit()
        {
            _uiManager.HideDescription(transform);
        }

        private void OnDisable()
        {
            // Null-conditional because OnDisable can run before Start has fetched the manager.
            _uiManager?.HideDescription(transform);
        }
    }
}
