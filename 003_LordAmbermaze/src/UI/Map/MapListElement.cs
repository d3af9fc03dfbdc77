/*
 * Shows one room entry in the map list: its room name, localized and redrawn whenever the language
 * changes, and whether it may be shown, decided by a save condition. Init must run before
 * CheckActive or SetSelection, since the condition and the selection component are set only there.
 */
using WELSANIA.Core;
using DG.Tweening;
using LordAmbermaze.Core;
using LordAmbermaze.Level;
using LordAmbermaze.UI.Admin;
using LordAmbermaze.UI.Skills;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace LordAmbermaze.UI.Map
{
    public class MapListElement : MonoBehaviour
    {
        private ISelection selection;
        private RoomData _roomData;
        private Vector2Int _pos;
        private Condition _openBaseCondition;

        TextMeshProUGUI _textMesh;
        string _roomName;

        public Vector2Int Pos => _pos;

        private void Awake()
        {
            // Fetched in Awake, so Translate can use it from the first OnEnable on.
            _textMesh = GetComponent<TextMeshProUGUI>();
        }
        
        public void Init(RoomData roomData)
        {
            // Fetched here rather than in Awake, so SetSelection depends on Init having run.
            selection = GetComponent<ISelection>();
            var level = LevelManager.Instance.CurLevel;
            var biom = LevelManager.Instance.CurBiom;
            _roomData = roomData;
            _pos = _roomData.Pos;
            
            // The key combines the current biom, level and room position, so one room entry only
            // matches its own save value; it counts as complete at 1 or more, once the room's
            // checkpoint has saved (TeleportSaver's reward under the same key).
            var condition =
                $"biom-{biom}level-{level}-pos-{_pos}_teleport";

            // Compares the save value for the key against 1, so any value of 1 or more passes.
            _openBaseCondition = new Condition(
                StorageType.Save, condition, 1f,
                comparators.EqualOrMore);
            _roomName = _roomData.Name;
            Translate();
        }

        private void OnEnable()
        {
            // Unsubscribed in OnDisable, so an inactive entry misses locale changes; the Translate
            // call below catches up on re-enable.
            LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
            Translate();
        }

        private void OnDisable()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
        }

        void OnLanguageChanged(Locale locale)
        {
            Translate();
        }

        void Translate()
        {
            _textMesh.text = KeyMultiLocalization.tr(_roomName, "Main");
            // The font is swapped along with the text so the new language's glyphs can render.
            _textMesh.font = MultiLocalization.Instance.getCurrentFont();
        }

        public bool CheckActive()
        {
            // An entry shows once its checkpoint has been saved, or always when the admin full-map
            // setting is on.
            return _openBaseCondition.Test() || AdminSettings.ShouldShowFullMap();
        }

        public void SetActive(bool active)
        {
            gameObject.SetActive(active);
        }

        public void SetSelection(bool active)
        {
            if (active)
            {
                selection.Select();
            }
            else
            { 
                selection.Deselect();   
            }
        }
    }
}
