/*
 * Shows the localized description of the current challenge type in a TextMeshPro label, optionally
 * followed by a second line supplied by the active condition. Init must run before OnFail or
 * Deactivate, because the label reference is only fetched in UpdateText. The text is rebuilt from
 * the translation key whenever the language or the dynamic part changes.
 */
using System.Collections.Generic;
using LordAmbermaze.Core;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;

namespace LordAmbermaze.Challenges
{
    public class ChallengeDescriptor : MonoBehaviour, IChallengeDescriptor
    {
        private readonly Dictionary<ChallengeType, string> _descriptors = new Dictionary<ChallengeType, string>
        {
            [ChallengeType.NoAttack] = "Don'TUseAttack",
            [ChallengeType.NoTakeDamage] = "NoDamage",
            [ChallengeType.KillWithSteps] = "KillWithLimitedSteps",
            [ChallengeType.ReachChestWithSteps] = "ReachChestWithSteps",
            [ChallengeType.LimitedArrows] = "KillWithArrows",
            [ChallengeType.LimitedAttacks] = "KillWithAttacks"
        };

        private TextMeshProUGUI _textMesh;
        private ChallengeType _challengeType;
        [SerializeField] private Color _failColor;

        private string dynamicPart = "";
        private bool fail;

        private void OnEnable()
        {
            LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
        }

        private void OnDisable()
        {
            LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
        }

        private async void OnLanguageChanged(Locale locale)
        {
            UpdateText();
        }

        private void UpdateText()
        {
            // Fetched again on every rebuild. A type missing from _descriptors still gets the font
            // but keeps its previous text.
            _textMesh = GetComponent<TextMeshProUGUI>();
            _textMesh.font = MultiLocalization.Instance.getCurrentFont();
 
            if (_descriptors.TryGetValue(_challengeType, out var loc))
            {
                _textMesh.text = KeyMultiLocalization.tr(loc, "Main") + dynamicPart; 
            }
        }

        public void Init(ChallengeType challengeType)
        {
            _challengeType = challengeType;
            UpdateText();
        }

        public void Deactivate()
        {
            _textMesh.gameObject.SetActive(false);
        }

        public void OnFail()
        {
            _textMesh.font = MultiLocalization.Instance.getCurrentFont();
            // Strikes through whatever is shown using rich-text tags. A later rebuild, from a
            // language change or a new dynamic part, replaces the text without the tags while the
            // fail colour stays.
            _textMesh.text = "<s>" + _textMesh.text + "</s>";
            _textMesh.color = _failColor;
        }

        public void UpdateDynamicPart(string str)
        {
            if (!string.IsNullOrEmpty(str))
            {
                // Example: "Moves left: 3" turns the label into "<translation>\nMoves left: 3",
                // and null or empty removes the extra line.
                dynamicPart = "\n" + str;
            }
            else
            {
                dynamicPart = "";
            }

            UpdateText();
        }
    }
}
