/*
 * Serializable record pairing a Unity Locale and a language code with a TextMesh Pro font.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;

[Serializable]
public class FontLang
{
    public Locale locale;

    public string lang;

    public TMP_FontAsset font;
}
