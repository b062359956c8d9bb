// Stand-in for Unity's UI controls (UnityEngine.UI Selectable, Button, InputField, Slider, Dropdown,
// ScrollRect): they keep their values and raise their events when a value changes or the host's console
// (PlayerConsole) clicks or types; no drawing, no keyboard or pointer of their own.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [field: SerializeField]
        public bool interactable { get; set; } = true;

        /// <summary>
        /// Interactable unless it or a parent CanvasGroup says not, as in Unity.
        /// </summary>
        public virtual bool IsInteractable()
        {
            for (Transform t = this.transform; t != null; t = t.parent)
            {
                if (t.GetComponents<CanvasGroup>().Any(g => !g.interactable))
                {
                    return false;
                }
            }

            return this.interactable;
        }

        public virtual void Select()
        {
            EventSystem.current?.SetSelectedGameObject(this.gameObject);
        }

        /// <summary>
        /// Automatic navigation: the next interactable Selectable in the hierarchy's order.
        /// </summary>
        public Selectable FindSelectableOnDown()
        {
            return this.Neighbour(1);
        }

        public Selectable FindSelectableOnUp()
        {
            return this.Neighbour(-1);
        }

        /// <summary>
        /// Unity's automatic navigation picks a neighbour by on-screen position, while this stub
        /// picks by order in the hierarchy under the root. This Selectable is kept in the list even
        /// when it is not interactable, so IndexOf always finds it.
        /// </summary>
        private Selectable Neighbour(int step)
        {
            List<Selectable> all = this.transform.root.GetComponentsInChildren<Selectable>().Where(s => s == this || s.IsInteractable()).ToList();
            int index = all.IndexOf(this) + step;
            return index >= 0 && index < all.Count ? all[index] : null;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [field: SerializeField]
        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && this.IsActive() && this.IsInteractable())
            {
                this.onClick.Invoke();
            }
        }
    }

    public class InputField : Selectable, IPointerClickHandler
    {
        public enum InputType
        {
            Standard,
            AutoCorrect,
            Password
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [SerializeField]
        private string m_Text = string.Empty;

        [field: SerializeField]
        public InputType inputType { get; set; }

        [field: SerializeField]
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        [field: SerializeField]
        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        /// <summary>
        /// The Text that shows the value; UpdateLabel writes it, masked for a password.
        /// </summary>
        public Text textComponent { get; set; }

        public bool isFocused { get; private set; }

        public int selectionAnchorPosition { get; set; }

        public int selectionFocusPosition { get; set; }

        public int caretPosition
        {
            get { return this.selectionFocusPosition; }
            set { this.selectionAnchorPosition = this.selectionFocusPosition = value; }
        }

        public string text
        {
            get { return this.m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (this.m_Text != value)
                {
                    this.m_Text = value;
                    this.caretPosition = Math.Min(this.caretPosition, value.Length);
                    this.UpdateLabel();
                    this.onValueChanged.Invoke(value);
                }
            }
        }

        public void ActivateInputField()
        {
            this.Select();
            // Unity focuses the field on its next LateUpdate, while this stub sets isFocused at
            // once.
            this.isFocused = true;
        }

        /// <summary>
        /// Leaves the field, which ends the edit as when the user moves on.
        /// </summary>
        public void DeactivateInputField()
        {
            if (this.isFocused)
            {
                this.isFocused = false;
                this.onEndEdit.Invoke(this.m_Text);
            }
        }

        protected void SelectAll()
        {
            this.selectionAnchorPosition = 0;
            this.selectionFocusPosition = this.m_Text.Length;
        }

        protected void UpdateLabel()
        {
            if (this.textComponent != null)
            {
                this.textComponent.text = this.inputType == InputType.Password ? new string('*', this.m_Text.Length) : this.m_Text;
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button == PointerEventData.InputButton.Left && this.IsInteractable())
            {
                this.ActivateInputField();
            }
        }

        /// <summary>
        /// The selected field takes the frame's key events while it is being edited.
        /// </summary>
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (this.isFocused)
            {
                eventData.Use();
            }
        }
    }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField]
        private float m_Value;

        [field: SerializeField]
        public float minValue { get; set; }

        [field: SerializeField]
        public float maxValue { get; set; } = 1f;

        [field: SerializeField]
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();

        public float value
        {
            get { return this.m_Value; }
            set
            {
                value = Mathf.Clamp(value, this.minValue, this.maxValue);
                if (this.m_Value != value)
                {
                    this.m_Value = value;
                    this.onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            public string text;
        }

        [SerializeField]
        private int m_Value;

        [field: SerializeField]
        public List<OptionData> options { get; set; } = new List<OptionData>();

        /// <summary>
        /// Unity's Dropdown raises onValueChanged when its value changes, but this stub has no such
        /// event, so setting the value notifies no one.
        /// </summary>
        public int value
        {
            get { return this.m_Value; }
            set { this.m_Value = Mathf.Clamp(value, 0, Math.Max(this.options.Count - 1, 0)); }
        }

        public void AddOptions(List<string> options)
        {
            this.options.AddRange(options.Select(o => new OptionData { text = o }));
        }

        public void ClearOptions()
        {
            this.options.Clear();
            this.m_Value = 0;
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [field: SerializeField]
        public float horizontalNormalizedPosition { get; set; }

        [field: SerializeField]
        public float scrollSensitivity { get; set; } = 1f;

        [field: SerializeField]
        public float elasticity { get; set; } = 0.1f;
    }
}
