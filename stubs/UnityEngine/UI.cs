// Stands in for the Unity engine: UnityEngine.UI (Graphic, Text, Image, Selectable, Button, Toggle, Slider,
// InputField, Dropdown, ScrollRect). Nothing is drawn; values and events behave as in Unity.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    #region Graphics
    /// <summary>
    /// Something drawn, with a colour.
    /// </summary>
    public class Graphic : MonoBehaviour
    {
        [SerializeField]
        private Color m_Color = Color.white;

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        /// <summary>
        /// Fades the drawn alpha; nothing is drawn here, so it does nothing.
        /// </summary>
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
        }
    }

    public class Text : Graphic
    {
        [SerializeField]
        private string m_Text = string.Empty;

        /// <summary>
        /// The text shown (null becomes empty).
        /// </summary>
        public string text
        {
            get { return m_Text; }
            set { m_Text = value ?? string.Empty; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        /// <summary>
        /// How much of a filled image shows, clamped to [0, 1].
        /// </summary>
        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Mathf.Clamp01(value); }
        }
    }
    #endregion

    #region Selectable
    /// <summary>
    /// A control that can be made non-interactable; image is its target graphic (the Image on its object when
    /// none is set).
    /// </summary>
    public class Selectable : MonoBehaviour
    {
        [SerializeField]
        private bool m_Interactable = true;

        [SerializeField]
        private Graphic m_TargetGraphic;

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Image image
        {
            get
            {
                Image target = m_TargetGraphic as Image;
                return target != null ? target : GetComponent<Image>();
            }
            set { m_TargetGraphic = value; }
        }
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField]
        private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return m_OnClick; }
        }
    }
    #endregion

    #region Toggle
    /// <summary>
    /// An on/off control. Setting isOn to a new value raises onValueChanged.
    /// </summary>
    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField]
        private bool m_IsOn;

        [SerializeField]
        private ToggleEvent m_OnValueChanged = new ToggleEvent();

        public ToggleEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                {
                    return;
                }
                m_IsOn = value;
                m_OnValueChanged.Invoke(m_IsOn);
            }
        }
    }
    #endregion

    #region Slider
    /// <summary>
    /// A value in [minValue, maxValue]. Any change of the value, also by
    /// clamping when the range changes, raises onValueChanged.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_MinValue;

        [SerializeField]
        private float m_MaxValue = 1f;

        [SerializeField]
        private float m_Value;

        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public float minValue
        {
            get { return m_MinValue; }
            set
            {
                if (m_MinValue != value)
                {
                    m_MinValue = value;
                    Set(m_Value);
                }
            }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set
            {
                if (m_MaxValue != value)
                {
                    m_MaxValue = value;
                    Set(m_Value);
                }
            }
        }

        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        private void Set(float input)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (m_Value == clamped)
            {
                return;
            }
            m_Value = clamped;
            m_OnValueChanged.Invoke(clamped);
        }
    }
    #endregion

    #region InputField
    /// <summary>
    /// An editable text, shown in textComponent; onEndEdit is raised by whoever ends the edit (the host, as a
    /// player's Enter would).
    /// </summary>
    public class InputField : Selectable
    {
        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        internal static InputField focused;

        [SerializeField]
        private string m_Text = string.Empty;

        [SerializeField]
        private Text m_TextComponent;

        [SerializeField]
        private SubmitEvent m_OnEndEdit = new SubmitEvent();

        public SubmitEvent onEndEdit
        {
            get { return m_OnEndEdit; }
        }

        public Text textComponent
        {
            get { return m_TextComponent; }
            set { m_TextComponent = value; }
        }

        public string text
        {
            get { return m_Text; }
            set
            {
                m_Text = value ?? string.Empty;
                if (m_TextComponent != null)
                {
                    m_TextComponent.text = m_Text;
                }
            }
        }

        /// <summary>
        /// Whether this field has the keyboard focus (given by ActivateInputField).
        /// </summary>
        public bool isFocused
        {
            get { return ReferenceEquals(focused, this) && isActiveAndEnabled; }
        }

        /// <summary>
        /// Gives this field the focus (taking it from the field that had it), when active and interactable.
        /// </summary>
        public void ActivateInputField()
        {
            if (isActiveAndEnabled && interactable)
            {
                focused = this;
            }
        }

        private void OnDisable()
        {
            if (ReferenceEquals(focused, this))
            {
                focused = null;
            }
        }
    }
    #endregion

    #region Dropdown
    /// <summary>
    /// A choice among options. Setting value to a new index (clamped; ignored without options) raises
    /// onValueChanged.
    /// </summary>
    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            public string text
            {
                get { return m_Text; }
                set { m_Text = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();

        [SerializeField]
        private int m_Value;

        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        public DropdownEvent onValueChanged
        {
            get { return m_OnValueChanged; }
        }

        public List<OptionData> options
        {
            get { return m_Options; }
            set
            {
                m_Options = value ?? new List<OptionData>();
            }
        }

        public int value
        {
            get { return m_Value; }
            set
            {
                if (value == m_Value || m_Options.Count == 0)
                {
                    return;
                }
                m_Value = Mathf.Clamp(value, 0, m_Options.Count - 1);
                m_OnValueChanged.Invoke(m_Value);
            }
        }

        /// <summary>
        /// Removes every option; value goes back to 0 without raising onValueChanged.
        /// </summary>
        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<OptionData> options)
        {
            m_Options.AddRange(options);
        }
    }
    #endregion

    #region ScrollRect
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField]
        private float m_VerticalNormalizedPosition = 1f;

        /// <summary>
        /// 0 is the bottom, 1 the top.
        /// </summary>
        public float verticalNormalizedPosition
        {
            get { return m_VerticalNormalizedPosition; }
            set { m_VerticalNormalizedPosition = Mathf.Clamp01(value); }
        }
    }
    #endregion
}
