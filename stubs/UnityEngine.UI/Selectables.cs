// Stand-in for Unity UI controls (UnityEngine.UI): they hold their values, and a change of value invokes the listeners.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        // Interactable unless switched off here or by a CanvasGroup above it.
        public bool IsInteractable()
        {
            if (!interactable)
                return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                CanvasGroup group = t.GetComponent<CanvasGroup>();
                if (group != null && !group.interactable)
                    return false;
            }
            return true;
        }

        public void Select()
        {
            EventSystem.current.SetSelectedGameObject(gameObject);
        }
    }

    public class Button : Selectable
    {
        /// <summary>
        /// Unlike Unity's Button, this one has no pointer handler, so onClick runs its listeners
        /// only through a direct Invoke.
        /// </summary>
        public UnityEvent onClick { get; } = new UnityEvent();
    }

    public class Toggle : Selectable
    {
        bool m_IsOn = true;

        public UnityEvent<bool> onValueChanged { get; } = new UnityEvent<bool>();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }

        float m_MinValue;
        float m_MaxValue = 1f;
        float m_Value;

        public Direction direction { get; set; }
        public RectTransform handleRect { get; set; }
        public UnityEvent<float> onValueChanged { get; } = new UnityEvent<float>();

        public float minValue
        {
            get { return m_MinValue; }
            set { m_MinValue = value; Set(m_Value); }
        }

        public float maxValue
        {
            get { return m_MaxValue; }
            set { m_MaxValue = value; Set(m_Value); }
        }

        // Clamped to [minValue, maxValue]; listeners hear only real changes.
        public float value
        {
            get { return m_Value; }
            set { Set(value); }
        }

        void Set(float v)
        {
            v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
            if (v == m_Value)
                return;
            m_Value = v;
            onValueChanged.Invoke(v);
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        /// <summary>
        /// This is a plain property here, whereas Unity's setter also applies the character limit
        /// and raises onValueChanged.
        /// </summary>
        public string text { get; set; } = "";
        public UnityEvent<string> onEndEdit { get; } = new UnityEvent<string>();

        // A click focuses the field.
        public void OnPointerClick(PointerEventData eventData)
        {
            Select();
        }
    }

    public class Dropdown : Selectable
    {
        [System.Serializable]
        public class OptionData
        {
            public string text;
            public Sprite image;

            public OptionData()
            {
            }

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        int m_Value;

        public List<OptionData> options { get; set; } = new List<OptionData>();
        public UnityEvent<int> onValueChanged { get; } = new UnityEvent<int>();

        // The caption is the Text on the child "Label", made when missing.
        public Text captionText
        {
            get
            {
                Transform label = transform.Find("Label");
                if (label == null)
                {
                    label = new GameObject("Label").transform;
                    label.SetParent(transform, false);
                }
                Text caption = label.GetComponent<Text>();
                return caption != null ? caption : label.gameObject.AddComponent<Text>();
            }
        }

        // Kept within the options; a change shows the new option and invokes the listeners.
        public int value
        {
            get { return m_Value; }
            set
            {
                int v = Mathf.Clamp(value, 0, Mathf.Max(0, options.Count - 1));
                if (v == m_Value)
                    return;
                m_Value = v;
                RefreshShownValue();
                onValueChanged.Invoke(v);
            }
        }

        public void AddOptions(List<OptionData> newOptions)
        {
            options.AddRange(newOptions);
            RefreshShownValue();
        }

        public void AddOptions(List<string> newOptions)
        {
            foreach (string option in newOptions)
                options.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        public void RefreshShownValue()
        {
            captionText.text = m_Value < options.Count ? options[m_Value].text ?? "" : "";
        }
    }
}
