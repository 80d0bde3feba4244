// Stand-in for Unity's UI and input packages: UnityEngine.Events, UnityEngine.UI,
// UnityEngine.EventSystems, TextMeshPro (TMPro) and the Input System's mouse
// (UnityEngine.InputSystem). Plain state and events; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Listeners added from code; a copy made by Instantiate starts with none, as in Unity.</summary>
    [Serializable]
    public abstract class UnityEventBase<TCall> where TCall : Delegate
    {
        protected readonly List<TCall> calls = new();

        public void AddListener(TCall call) => calls.Add(call);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke() => Array.ForEach(calls.ToArray(), call => call());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0) => Array.ForEach(calls.ToArray(), call => call(arg0));
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        float fill = 1f;

        /// <summary>Kept within 0..1, as Unity does.</summary>
        public float fillAmount
        {
            get { return fill; }
            set { fill = Mathf.Clamp01(value); }
        }
    }

    public class Selectable : MonoBehaviour { }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new();
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        public float minValue;
        public float maxValue = 1f;
        [SerializeField] float m_Value;
        public SliderEvent onValueChanged = new();

        public float value
        {
            get => m_Value;
            set
            {
                float newValue = Mathf.Clamp(value, minValue, maxValue);
                if (newValue == m_Value)
                    return;
                m_Value = newValue;
                onValueChanged.Invoke(newValue);
            }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    /// <summary>
    /// Empty in this stub; Unity's pointer event data carries position, button and raycast details.
    /// </summary>
    public class PointerEventData { }
}

namespace UnityEngine.InputSystem
{
    public class Mouse
    {
        /// <summary>
        /// Always an instance here, while the Input System gives null when no mouse is connected.
        /// </summary>
        public static Mouse current { get; } = new Mouse();
        public readonly Vector2Control delta = new();
        public readonly Vector2Control scroll = new();
    }

    public class Vector2Control
    {
        /// <summary>Stand-in only: set by the host; kept until set again.</summary>
        public Vector2 value;

        public Vector2 ReadValue() => value;
    }
}

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text = "";

        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] string m_Text = "";
        public OnChangeEvent onValueChanged = new();
        /// <summary>
        /// Setting text raises only onValueChanged; this stub never raises onEndEdit itself, which
        /// TextMeshPro fires when editing ends.
        /// </summary>
        public SubmitEvent onEndEdit = new();

        public string text
        {
            get => m_Text;
            set
            {
                string newText = value ?? "";
                if (newText == m_Text)
                    return;
                m_Text = newText;
                onValueChanged.Invoke(newText);
            }
        }
    }
}
