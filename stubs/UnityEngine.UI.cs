// Stand-in for the Unity engine: UnityEngine.UI (Graphic, Image, Text, Selectable, Button, Toggle,
// Slider, CanvasScaler, LayoutGroup/GridLayoutGroup) and UnityEngine.Events (UnityEvent<T0>, UnityAction<T0>).
// Nothing is drawn; the components keep their state and raise their events.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> c in calls.ToArray()) c(arg0); }
    }
}

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components (a MonoBehaviour, as in Unity).</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public abstract class Graphic : UIBehaviour
    {
        Color _color = Color.white;
        public virtual Color color { get => _color; set => _color = value; }
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public class Image : MaskableGraphic
    {
        public Sprite sprite;
        Sprite _override;
        /// <summary>Reads back the sprite shown: the override, else the sprite.</summary>
        public Sprite overrideSprite { get => _override != null ? _override : sprite; set => _override = value; }
    }

    public class Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        bool _isOn = true;
        /// <summary>Raises onValueChanged when it changes.</summary>
        public bool isOn
        {
            get => _isOn;
            set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        float _max = 1f, _value;
        public float maxValue { get => _max; set { _max = value; this.value = _value; } }
        /// <summary>Clamped to 0..max (minValue is 0); raises onValueChanged when it changes.</summary>
        public float value
        {
            get => _value;
            set
            {
                float v = Mathf.Clamp(value, Math.Min(0f, _max), Math.Max(0f, _max));
                if (v == _value) return;
                _value = v; onValueChanged.Invoke(v);
            }
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800, 600);
    }

    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
    }
}
