// Stand-in for TextMeshPro (TMPro): texts keep their string, font and colour; nothing is drawn.
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
        public static TMP_FontAsset CreateFontAsset(Font font)
        {
            var asset = CreateInstance<TMP_FontAsset>();
            asset.name = font != null ? font.name : "";
            return asset;
        }
    }

    public enum TextAlignmentOptions
    {
        TopLeft = 257,
        Top = 258,
        TopRight = 260,
        Left = 513,
        Center = 514,
        Right = 516,
        BottomLeft = 1025,
        Bottom = 1026,
        BottomRight = 1028
    }

    public enum FontStyles
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        Underline = 4,
        UpperCase = 16
    }

    public abstract class TMP_Text : MaskableGraphic
    {
        private string _text = "";

        public virtual string text
        {
            get => _text;
            set => _text = value ?? "";
        }

        public TMP_FontAsset font { get; set; }
        public float fontSize { get; set; } = 36f;
        public FontStyles fontStyle { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public bool enableAutoSizing { get; set; }
        public bool richText { get; set; } = true;
        public int maxVisibleCharacters { get; set; } = 99999;
        public float characterSpacing { get; set; }
        public bool isRightToLeftText { get; set; }
        public Material fontSharedMaterial { get; set; }
        /// <summary>
        /// This is a rough guess here, half the font size per character, so 10 characters at 36
        /// give 180; TextMeshPro measures the laid-out glyphs.
        /// </summary>
        public float preferredWidth => _text.Length * fontSize * 0.5f;
        /// <summary>
        /// This is one line's height whatever the length, whereas TextMeshPro measures the wrapped
        /// text.
        /// </summary>
        public float preferredHeight => fontSize;

        public void SetText(string sourceText) => text = sourceText;
        public void SetText(string sourceText, float arg0) => text = string.Format(sourceText.Replace("{0}", "{0:0.##}"), arg0);
        public void ForceMeshUpdate() { }
        public void ForceMeshUpdate(bool ignoreActiveState, bool forceTextReparsing = false) { }
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TextMeshPro : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        private string _text = "";
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();
        public TMP_Text textComponent { get; set; }
        public int characterLimit { get; set; }

        public string text
        {
            get => _text;
            set
            {
                value ??= "";
                if (_text == value)
                    return;
                _text = value;
                onValueChanged.Invoke(value);
            }
        }

        public void SetTextWithoutNotify(string input) => _text = input ?? "";
        public void ActivateInputField() { }
        public void DeactivateInputField() { }
    }
}

namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }
        public Font(string name) { this.name = name; }
    }
}
