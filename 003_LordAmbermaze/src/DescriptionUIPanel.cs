/*
 * Displays localized text from a key getter and redraws it while enabled whenever the selected
 * locale changes.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Localization.Settings;

public class DescriptionUIPanel : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _text;
    Func<string> _strGetter;

    public RectTransform RectTransform => (RectTransform)transform;

    private void RefreshText()
    {
        // The getter is called on every refresh, so the key is read again and the current font
        // applied after each language change.
        _text.text = KeyMultiLocalization.tr(_strGetter.Invoke(), "Main");
        _text.font = MultiLocalization.Instance.getCurrentFont();
    }
    void OnEnable()
    {
        LocalizationSettings.SelectedLocaleChanged += OnLanguageChanged;
    }

    void OnDisable()
    {
        LocalizationSettings.SelectedLocaleChanged -= OnLanguageChanged;
    }

    private void OnLanguageChanged(UnityEngine.Localization.Locale locale)
    {
        // Обновить локализацию при смене языка
        RefreshText();
    }
    
    public void SetText( Func<string> strGetter)
    {
        _strGetter = strGetter;
        RefreshText();
    }

    public void SetVisibility(bool visible)
    {
        gameObject.SetActive(visible);
    }
}
