// Stand-in for Febucci Text Animator (Febucci.UI, Febucci.UI.Core, Febucci.UI.Actions): the text goes to TextMesh Pro and the typewriter reveals it letter by letter on the frame clock.
using System;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Febucci.UI.Core
{
    [Serializable]
    public class CharacterEvent : UnityEvent<char> { }

    [Flags]
    public enum StartTypewriterMode { FromScriptOnly = 0, OnEnable = 1, OnShowText = 2, AutomaticallyFromAllEvents = OnEnable | OnShowText }

    /// <summary>Keeps the full text (with tags), writes it without the animator's own tags to the text component, and shows its first letters.</summary>
    public abstract class TAnimCore : MonoBehaviour
    {
        public enum TimeScale { Scaled, Unscaled }

        // Text Animator's own tags: behaviours and actions in <>, events <?name>, appearances in {}.
        private static readonly Regex AnimatorTags = new Regex(
            @"</?(wave|shake|wiggle|bounce|rot|swing|rainb|fade|dangle|pend|incr|size|slide|waitfor|waitinput|speed|notype)(=[^>]*)?>|<\?[^>]*>|\{/?[A-Za-z]+(=[^}]*)?\}");
        private static readonly Regex RichTags = new Regex(@"<[^>]*>");

        public TimeScale timeScale = TimeScale.Scaled;

        private string _textFull = "";
        private string _text = "";
        private int _visible;

        /// <summary>The text with all its tags. Setting it shows the whole text at once.</summary>
        public string textFull
        {
            get => _textFull;
            set => SetText(value);
        }

        /// <summary>The text as shown, without tags.</summary>
        internal string ShownText => _text;

        public int CharactersCount => _text.Length;
        public int maxVisibleCharacters => _visible;
        public bool allLettersShown => _visible >= _text.Length;

        public void SetText(string text) => SetText(text, false);

        public void SetText(string text, bool hideText)
        {
            _textFull = text ?? "";
            string source = AnimatorTags.Replace(_textFull, "");
            _text = RichTags.Replace(source, "");
            WriteSource(source);
            SetVisibleCount(hideText ? 0 : _text.Length);
        }

        public void SetVisibilityEntireText(bool isVisible) => SetVisibleCount(isVisible ? _text.Length : 0);

        internal void SetVisibleCount(int count)
        {
            _visible = Mathf.Clamp(count, 0, _text.Length);
            WriteVisible(_visible);
        }

        internal float DeltaTime => timeScale == TimeScale.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime;

        protected abstract void WriteSource(string text);
        protected abstract void WriteVisible(int count);
    }

    /// <summary>Reveals the animator's text one character at a time, waiting after each as GetWaitAppearanceTimeOf says.</summary>
    public abstract class TypewriterCore : MonoBehaviour
    {
        public bool useTypeWriter = true;
        public StartTypewriterMode startTypewriterMode = StartTypewriterMode.AutomaticallyFromAllEvents;
        public UnityEvent onTextShowed = new UnityEvent();
        public UnityEvent onTypewriterStart = new UnityEvent();
        public CharacterEvent onCharacterVisible = new CharacterEvent();

        private TAnimCore _animator;
        private float _timer, _wait;

        public bool isShowingText { get; private set; }

        public TAnimCore TextAnimator => _animator != null ? _animator : _animator = GetComponent<TAnimCore>();

        public void ShowText(string text)
        {
            TextAnimator.SetText(text, useTypeWriter);
            if (!useTypeWriter)
            {
                onTextShowed.Invoke();
                return;
            }
            if ((startTypewriterMode & StartTypewriterMode.OnShowText) != 0)
                StartShowingText(true);
        }

        public void StartShowingText(bool restart = false)
        {
            if (!useTypeWriter)
            {
                SkipTypewriter();
                return;
            }
            if (isShowingText && !restart)
                return;
            if (restart)
                TextAnimator.SetVisibleCount(0);
            isShowingText = true;
            _timer = _wait = 0f;
            onTypewriterStart.Invoke();
            Tick(0f);
        }

        /// <summary>Stops typing; the letters shown so far stay.</summary>
        public void StopShowingText() => isShowingText = false;

        /// <summary>Shows the whole text at once and ends typing.</summary>
        public void SkipTypewriter()
        {
            TextAnimator.SetVisibilityEntireText(true);
            if (isShowingText || !useTypeWriter)
                Finish();
        }

        private void Update()
        {
            if (isShowingText)
                Tick(TextAnimator.DeltaTime);
        }

        private void Tick(float dt)
        {
            _timer += dt;
            var anim = TextAnimator;
            while (isShowingText && _timer >= _wait)
            {
                _timer -= _wait;
                int shown = anim.maxVisibleCharacters;
                if (shown >= anim.CharactersCount)
                {
                    Finish();
                    return;
                }
                anim.SetVisibleCount(shown + 1);
                onCharacterVisible.Invoke(anim.ShownText[shown]);
                _wait = GetWaitAppearanceTimeOf(shown);
            }
        }

        private void Finish()
        {
            isShowingText = false;
            onTextShowed.Invoke();
        }

        protected abstract float GetWaitAppearanceTimeOf(int charIndex);
    }
}

namespace Febucci.UI
{
    using Febucci.UI.Core;

    [RequireComponent(typeof(TMP_Text))]
    public class TextAnimator_TMP : TAnimCore
    {
        private TMP_Text _tmp;

        public TMP_Text TMProComponent => _tmp != null ? _tmp : _tmp = GetComponent<TMP_Text>();

        protected override void WriteSource(string text)
        {
            if (TMProComponent != null)
                TMProComponent.text = text;
        }

        protected override void WriteVisible(int count)
        {
            if (TMProComponent != null)
                TMProComponent.maxVisibleCharacters = count;
        }
    }

    /// <summary>Waits after each character: long after . ; : ! ?, middle after a comma, and after line breaks; normal otherwise.</summary>
    public class TypewriterByCharacter : TypewriterCore
    {
        public float waitForNormalChars = 0.03f;
        public float waitLong = 0.6f;
        public float waitMiddle = 0.2f;
        public bool avoidMultiplePunctuactionWait = false;
        public bool waitForNewLines = true;
        public bool waitForLastCharacter = true;

        protected override float GetWaitAppearanceTimeOf(int charIndex)
        {
            string text = TextAnimator.ShownText;
            if (charIndex >= text.Length - 1 && !waitForLastCharacter)
                return 0f;
            char c = text[charIndex];
            if (avoidMultiplePunctuactionWait && charIndex + 1 < text.Length && char.IsPunctuation(text[charIndex + 1]))
                return waitForNormalChars;
            switch (c)
            {
                case ';':
                case ':':
                case '.':
                case '!':
                case '?':
                    return waitLong;
                case ',':
                    return waitMiddle;
                case '\n':
                    return waitForNewLines ? waitLong : waitForNormalChars;
                default:
                    return waitForNormalChars;
            }
        }
    }
}

namespace Febucci.UI.Actions
{
    /// <summary>An action that the typewriter runs at its tag; this stand-in strips action tags and runs none.</summary>
    public abstract class ActionScriptableBase : ScriptableObject
    {
        public string tagID;
    }
}
