// Stand-in for the engine's UI widgets: they hold their values and raise their events when the
// values change (nothing is drawn). Also Canvas, CanvasGroup and ParticleSystem.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        /// <summary>Nothing is laid out or drawn, so there is nothing to bring up to date.</summary>
        public static void ForceUpdateCanvases()
        {
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;

        public float alpha
        {
            get { return _alpha; }
            set { _alpha = Mathf.Clamp01(value); }
        }
    }

    public sealed class ParticleSystem : Component
    {
        /// <summary>Nothing is emitted or simulated, so no particle is ever alive.</summary>
        public bool IsAlive()
        {
            // Unity's IsAlive is true while the system is still emitting or still has live
            // particles, but this one never is.
            return false;
        }
    }

    public class MissingComponentException : SystemException
    {
        public MissingComponentException() : base("A component the script needs is missing from the game object.")
        {
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField] private Color _color = Color.white;

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }
    }

    public class Text : Graphic
    {
        [SerializeField] private string _text = "";

        public virtual string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }
    }

    public class Image : Graphic
    {
    }

    /// <summary>Navigation is automatic: the nearest interactable selectable in the direction asked.</summary>
    public class Selectable : UIBehaviour, ISelectHandler
    {
        private static readonly List<Selectable> _active = new List<Selectable>();

        [SerializeField] private bool _interactable = true;

        public bool interactable
        {
            get { return _interactable; }
            set { _interactable = value; }
        }

        public bool IsInteractable()
        {
            // Unlike Unity, a parent CanvasGroup that turns interaction off has no effect on this
            // result.
            return _interactable;
        }

        protected virtual void OnEnable()
        {
            _active.Add(this);
        }

        protected virtual void OnDisable()
        {
            _active.RemoveAll(s => ReferenceEquals(s, this));
        }

        public virtual void OnSelect(BaseEventData eventData)
        {
        }

        public Selectable FindSelectableOnUp()
        {
            return FindSelectable(0f, 1f);
        }

        public Selectable FindSelectableOnDown()
        {
            return FindSelectable(0f, -1f);
        }

        public Selectable FindSelectableOnLeft()
        {
            return FindSelectable(-1f, 0f);
        }

        public Selectable FindSelectableOnRight()
        {
            return FindSelectable(1f, 0f);
        }

        /// <summary>The one scoring highest on (distance along the direction) / (distance squared).</summary>
        private Selectable FindSelectable(float dx, float dy)
        {
            // Distances run between transform positions. Unity's automatic navigation instead
            // measures from the rect's edge in the direction asked, and it skips selectables whose
            // navigation mode is None, a setting this stub does not have.
            var from = transform.position;
            Selectable best = null;
            var bestScore = 0f;
            foreach (var s in _active.Where(s => !ReferenceEquals(s, this) && s.IsInteractable()))
            {
                var to = s.transform.position;
                float x = to.x - from.x, y = to.y - from.y;
                var along = dx * x + dy * y;
                if (along <= 0f) continue;
                var score = along / (x * x + y * y);
                if (score > bestScore)
                {
                    bestScore = score;
                    best = s;
                }
            }
            return best;
        }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEvent
        {
        }

        [SerializeField] private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        /// <summary>A click on an active, interactable button takes the focus and calls its listeners.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks here, while Unity's Button answers only the left button.
            if (!isActiveAndEnabled || !IsInteractable()) return;
            EventSystem.current?.SetSelectedGameObject(gameObject, eventData);
            _onClick.Invoke();
        }
    }

    public class Toggle : Selectable
    {
        [Serializable]
        public class ToggleEvent : UnityEvent<bool>
        {
        }

        [SerializeField] private bool _isOn;

        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>A change raises onValueChanged.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (value == _isOn) return;
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    /// <summary>
    /// Only the event is kept. Unlike Unity's Slider there is no value, minValue or maxValue, so
    /// nothing here ever raises onValueChanged.
    /// </summary>
    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float>
        {
        }

        [SerializeField] private SliderEvent _onValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] private string _text;

            public OptionData(string text)
            {
                _text = text;
            }

            public string text
            {
                get { return _text; }
                set { _text = value; }
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private List<OptionData> _options = new List<OptionData>();
        [SerializeField] private int _value;
        [SerializeField] private DropdownEvent _onValueChanged = new DropdownEvent();

        public List<OptionData> options
        {
            get { return _options; }
            set { _options = value; }
        }

        public DropdownEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        /// <summary>Kept within the options; a change raises onValueChanged.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                if (value == _value || _options.Count == 0) return;
                _value = Mathf.Clamp(value, 0, _options.Count - 1);
                _onValueChanged.Invoke(_value);
            }
        }

        /// <summary>Selects the option (kept within the options) without raising onValueChanged.</summary>
        public void SetValueWithoutNotify(int input)
        {
            if (_options.Count == 0) return;
            _value = Mathf.Clamp(input, 0, _options.Count - 1);
        }

        public void AddOptions(List<string> options)
        {
            _options.AddRange(options.Select(o => new OptionData(o)));
        }

        public void ClearOptions()
        {
            _options.Clear();
            _value = 0;
        }
    }

    /// <summary>Holds the text; setting it filters it by characterValidation (Integer and Decimal keep
    /// digits, one leading minus and, for Decimal, one point) and raises onValueChanged on a change.</summary>
    public class InputField : Selectable, IPointerClickHandler
    {
        public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }

        public enum CharacterValidation { None, Integer, Decimal, Alphanumeric, Name, EmailAddress }

        public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }

        [Serializable]
        public class SubmitEvent : UnityEvent<string>
        {
        }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string>
        {
        }

        [SerializeField] private string _text = "";
        [SerializeField] private ContentType _contentType;
        [SerializeField] private SubmitEvent _onEndEdit = new SubmitEvent();
        [SerializeField] private OnChangeEvent _onValueChanged = new OnChangeEvent();
        private int _caretPosition;
        private int _selectionAnchorPosition;

        public CharacterValidation characterValidation;
        public LineType lineType;

        /// <summary>The Text that shows the field's text.</summary>
        public Text textComponent;

        /// <summary>Checks a typed character: the returned one is inserted, '\0' drops it. Setting
        /// text from code does not pass through it, as in the engine.</summary>
        public delegate char OnValidateInput(string text, int charIndex, char addedChar);

        public OnValidateInput onValidateInput { get; set; }

        public SubmitEvent onEndEdit
        {
            get { return _onEndEdit; }
            set { _onEndEdit = value; }
        }

        public OnChangeEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        public string text
        {
            get { return _text; }
            set
            {
                var filtered = Validate(value ?? "");
                if (filtered == _text) return;
                _text = filtered;
                if (textComponent) textComponent.text = _text;
                _caretPosition = Math.Min(_caretPosition, _text.Length);
                _selectionAnchorPosition = Math.Min(_selectionAnchorPosition, _text.Length);
                _onValueChanged.Invoke(_text);
            }
        }

        /// <summary>IntegerNumber and DecimalNumber also set the matching validation.</summary>
        public ContentType contentType
        {
            get { return _contentType; }
            set
            {
                // In Unity every content type but Custom sets characterValidation (Standard back
                // to None, Alphanumeric to Alphanumeric, and so on), but here only the two number
                // types change it.
                _contentType = value;
                if (value == ContentType.IntegerNumber) characterValidation = CharacterValidation.Integer;
                if (value == ContentType.DecimalNumber) characterValidation = CharacterValidation.Decimal;
                if (value == ContentType.IntegerNumber || value == ContentType.DecimalNumber) lineType = LineType.SingleLine;
            }
        }

        /// <summary>Setting the caret also collapses the selection onto it.</summary>
        public int caretPosition
        {
            get { return _caretPosition; }
            set { _caretPosition = _selectionAnchorPosition = Mathf.Clamp(value, 0, _text.Length); }
        }

        public int selectionAnchorPosition
        {
            get { return _selectionAnchorPosition; }
            set { _selectionAnchorPosition = Mathf.Clamp(value, 0, _text.Length); }
        }

        /// <summary>Gives the field the focus: it becomes the event system's selected object.</summary>
        public void ActivateInputField()
        {
            EventSystem.current?.SetSelectedGameObject(gameObject, null);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            ActivateInputField();
        }

        private string Validate(string value)
        {
            // Alphanumeric, Name and EmailAddress pass unfiltered here, while Unity filters text
            // by them as well.
            if (characterValidation != CharacterValidation.Integer && characterValidation != CharacterValidation.Decimal) return value;
            var kept = new System.Text.StringBuilder();
            foreach (var ch in value)
            {
                if (char.IsDigit(ch) || ch == '-' && kept.Length == 0 ||
                    ch == '.' && characterValidation == CharacterValidation.Decimal && !kept.ToString().Contains('.'))
                {
                    kept.Append(ch);
                }
            }
            return kept.ToString();
        }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private RectTransform _viewport;

        public RectTransform content
        {
            get { return _content; }
            set { _content = value; }
        }

        public RectTransform viewport
        {
            get { return _viewport; }
            set { _viewport = value; }
        }

        /// <summary>The scroll position from (0, 0) bottom left to (1, 1) top right.</summary>
        public Vector2 normalizedPosition { get; set; }

        /// <summary>The vertical scroll position, 1 top to 0 bottom; setting it moves the content
        /// up by that part of its height past the viewport's, as a drag does.</summary>
        public float verticalNormalizedPosition
        {
            get { return normalizedPosition.y; }
            set
            {
                // Unity computes normalizedPosition from the content's bounds and moves the
                // content when it is set. Here it is only a stored value, and this vertical setter
                // is the only thing that moves the content.
                normalizedPosition = new Vector2(normalizedPosition.x, value);
                var hidden = Mathf.Max(0f, content.rect.height - viewport.rect.height);
                content.localPosition = new Vector3(content.localPosition.x, (1f - value) * hidden, content.localPosition.z);
            }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] private RectOffset _padding = new RectOffset();

        public RectOffset padding
        {
            get { return _padding; }
            set { _padding = value; }
        }

        public TextAnchor childAlignment { get; set; }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing { get; set; }

        public bool childForceExpandWidth { get; set; } = true;

        public bool childForceExpandHeight { get; set; } = true;

        public bool childControlWidth { get; set; } = true;

        public bool childControlHeight { get; set; } = true;
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
    }

    public class LayoutElement : UIBehaviour
    {
    }
}
