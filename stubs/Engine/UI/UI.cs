// Stand-in for UnityEngine.UI (uGUI controls with real state and events) (engine not available here).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
    }

    public class Text : MaskableGraphic
    {
        public string text { get; set; } = "";
    }

    public class Selectable : MonoBehaviour
    {
        public bool interactable { get; set; } = true;
        public Image image => GetComponent<Image>();
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        public ToggleEvent onValueChanged = new ToggleEvent();
        bool on;
        ToggleGroup toggleGroup;

        public bool isOn { get => on; set => Set(value, true); }

        public ToggleGroup group
        {
            get => toggleGroup;
            set
            {
                toggleGroup?.toggles.Remove(this);
                toggleGroup = value;
                toggleGroup?.toggles.Add(this);
            }
        }

        public void SetIsOnWithoutNotify(bool value) => Set(value, false);

        void Set(bool value, bool notify)
        {
            if (on == value) return;
            on = value;
            // Unlike uGUI, turning the last toggle of a group off is always allowed, as there is
            // no allowSwitchOff setting here.
            if (on && toggleGroup != null)
                foreach (var other in toggleGroup.toggles.ToArray())
                    if (other != this) other.Set(false, notify);
            if (notify) onValueChanged.Invoke(on);
        }
    }

    public class ToggleGroup : MonoBehaviour
    {
        internal readonly List<Toggle> toggles = new List<Toggle>();
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        float current;

        public SliderEvent onValueChanged { get; } = new SliderEvent();

        public float value
        {
            get => current;
            set
            {
                // There is no minValue or maxValue here, so the value is never clamped as uGUI's
                // Slider does.
                if (current == value) return;
                current = value;
                onValueChanged.Invoke(current);
            }
        }
    }

    public class ScrollRect : MonoBehaviour
    {
        public RectTransform content { get; set; }
        public float verticalNormalizedPosition { get; set; }
    }

    public class ContentSizeFitter : MonoBehaviour
    {
        /// <summary>
        /// Empty here; uGUI resizes the RectTransform to fit its content.
        /// </summary>
        public void SetLayoutVertical() { }
    }

    public class VerticalLayoutGroup : MonoBehaviour
    {
        public void CalculateLayoutInputVertical() { }
    }
}
