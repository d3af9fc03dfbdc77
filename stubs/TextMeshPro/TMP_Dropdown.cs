// Stand-in for TextMeshPro's dropdown (TMPro.TMP_Dropdown): a list of options and the chosen index; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
            public Sprite image { get; set; }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        private int _value;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();

        /// <summary>The label that shows the chosen option's text.</summary>
        public TMP_Text captionText { get; set; }

        /// <summary>Kept within the options (0 when there are none); a change is reported.</summary>
        public int value
        {
            get => _value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        private void Set(int input, bool notify)
        {
            int v = Mathf.Clamp(input, 0, Mathf.Max(0, options.Count - 1));
            if (v == _value)
                return;
            _value = v;
            RefreshShownValue();
            if (notify)
                onValueChanged.Invoke(v);
        }

        public void RefreshShownValue()
        {
            if (captionText != null)
                captionText.text = _value < options.Count ? options[_value].text ?? "" : "";
        }
    }
}
