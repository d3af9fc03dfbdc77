/*
 * Fills a panel with an armour's sprite and description, then hides it after _showTime seconds, or
 * sooner when the DisableArmorNotification event fires. Only one hide timer is kept at a time.
 */
using System.Collections;
using LordAmbermaze.Core;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using WELSANIA.Core;

namespace LordAmbermaze.Player.Armors
{
    /// <summary>
    /// Shows the armour just taken for a while. A crystal reward hides it at once, so the two
    /// pop-ups never overlap.
    /// </summary>
    public class ArmorNotification : MonoBehaviour
    {
        public static ArmorNotification Instance;

        [SerializeField] private GameObject _panel;
        [SerializeField] private Image _icon;
        [SerializeField] private TMP_Text _description;
        [SerializeField] private float _showTime = 3f;

        private UnityEngine.Coroutine _hideProcess;

        private void Awake()
        {
            // Instance points to the last notification that woke; its panel starts hidden.
            Instance = this;
            _panel.SetActive(false);
        }

        private void OnEnable()
        {
            // The event is only heard while the object is enabled.
            EventManager.StartListening(EventList.DisableArmorNotification, Hide);
        }

        private void OnDisable()
        {
            EventManager.StopListening(EventList.DisableArmorNotification, Hide);
        }

        public void OnEvent(Armor armor)
        {
            _icon.sprite = armor.Sprite;
            _description.text = armor.Description;
            _panel.SetActive(true);
            // A second armour shown within the show time restarts the timer, so the panel stays up
            // for a full _showTime from the newest call.
            if (_hideProcess != null)
                StopCoroutine(_hideProcess);
            _hideProcess = StartCoroutine(HideProcess());
        }

        private IEnumerator HideProcess()
        {
            yield return new WaitForSeconds(_showTime);
            Hide();
        }

        private void Hide()
        {
            if (_hideProcess != null)
                StopCoroutine(_hideProcess);
            // Clearing the handle lets the next OnEvent start a fresh timer without stopping a
            // finished one.
            _hideProcess = null;
            _panel.SetActive(false);
        }
    }
}
