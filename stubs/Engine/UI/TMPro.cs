// Stand-in for TextMesh Pro's text, input field and dropdown controls (plugin not available here).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        public string text { get; set; } = "";
        public int maxVisibleCharacters { get; set; } = 99999;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class SelectionEvent : UnityEvent<string> { }

        string current = "";

        public OnChangeEvent onValueChanged { get; } = new OnChangeEvent();
        public SubmitEvent onEndEdit { get; } = new SubmitEvent();
        public SelectionEvent onSelect { get; } = new SelectionEvent();
        public SelectionEvent onDeselect { get; } = new SelectionEvent();
        public TMP_InputValidator inputValidator { get; set; }

        public string text
        {
            get => current;
            set
            {
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(current);
            }
        }

        // Host-facing: the user selects the field, types the characters, and leaves it.
        public void Type(string typed)
        {
            onSelect.Invoke(current);
            foreach (char ch in typed)
            {
                if (inputValidator == null) { text = current + ch; continue; }
                string t = current;
                int pos = t.Length;
                if (inputValidator.Validate(ref t, ref pos, ch) != '\0') text = t;
            }
            onEndEdit.Invoke(current);
            onDeselect.Invoke(current);
        }
    }

    public class TMP_Dropdown : Selectable
    {
        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        public class OptionData
        {
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }

        int current;
        List<OptionData> optionList = new List<OptionData>();

        public List<OptionData> options => optionList;
        public DropdownEvent onValueChanged { get; } = new DropdownEvent();

        public int value
        {
            get => current;
            set
            {
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(current);
            }
        }

        public void AddOptions(List<OptionData> list) => options.AddRange(list);
        public void AddOptions(List<string> list) { foreach (var s in list) options.Add(new OptionData(s)); }

        public void ClearOptions()
        {
            options.Clear();
            current = 0;
        }

        /// <summary>
        /// Empty here, as the stub has no caption label, which TMP updates to show the selected
        /// option.
        /// </summary>
        public void RefreshShownValue() { }
    }
}
