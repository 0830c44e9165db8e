// Stand-in for the MaterialUI asset package's widgets (button, input field, dropdown, app bar,
// toggle, progress indicator, vector image, ripple, toast). They hold their values and raise their
// events; nothing is drawn or animated.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace MaterialUI
{
    [Serializable]
    public class RippleData
    {
        public Color Color = Color.black;
    }

    public class MaterialRipple : MonoBehaviour
    {
        [SerializeField] private RippleData m_RippleData = new RippleData();

        public RippleData rippleData
        {
            get { return m_RippleData; }
        }
    }

    public class MaterialButton : MonoBehaviour
    {
        [SerializeField] private Button m_ButtonObject;
        [SerializeField] private Text m_Text;
        [SerializeField] private Graphic m_Icon;
        [SerializeField] private MaterialRipple m_MaterialRipple;

        public Button buttonObject
        {
            get { return m_ButtonObject; }
        }

        public Text text
        {
            get { return m_Text; }
        }

        public string textText
        {
            get { return m_Text.text; }
            set { m_Text.text = value; }
        }

        public Color iconColor
        {
            get { return m_Icon.color; }
            set { m_Icon.color = value; }
        }

        public bool interactable
        {
            get { return m_ButtonObject.interactable; }
            set { m_ButtonObject.interactable = value; }
        }

        public MaterialRipple materialRipple
        {
            get { return m_MaterialRipple; }
        }

        private void Awake()
        {
            // The engine's abstract Graphic gets no placeholder: the icon is an image.
            if (m_Icon == null) m_Icon = gameObject.AddComponent<Image>();
            // Unassigned, the button is the one on the same object, as in the package's prefabs.
            var button = GetComponent<Button>();
            if (m_ButtonObject == null && !ReferenceEquals(button, null)) m_ButtonObject = button;
        }
    }

    public class MaterialInputField : MonoBehaviour
    {
        [SerializeField] private InputField m_InputField;
        [SerializeField] private Text m_InputText;
        [SerializeField] private Text m_ValidationText;

        /// <summary>Unassigned: the InputField on this object.</summary>
        public InputField inputField
        {
            get
            {
                if (!m_InputField) m_InputField = GetComponent<InputField>();
                return m_InputField;
            }
        }

        /// <summary>Unassigned: the Text that shows the input field's text.</summary>
        public Text inputText
        {
            get
            {
                if (!m_InputText && inputField) m_InputText = inputField.textComponent;
                return m_InputText;
            }
        }

        public Text validationText
        {
            get { return m_ValidationText; }
        }

        public void ClearText()
        {
            m_InputField.text = "";
            m_InputText.text = "";
        }
    }

    [Serializable]
    public class OptionData
    {
        public string text;
        public ImageData imageData;
        public Action onOptionSelected;

        public OptionData(string text, ImageData imageData, Action onOptionSelected)
        {
            this.text = text;
            this.imageData = imageData;
            this.onOptionSelected = onOptionSelected;
        }
    }

    [Serializable]
    public class OptionDataList
    {
        public List<OptionData> options = new List<OptionData>();
    }

    public class MaterialDropdown : MonoBehaviour, IOptionDataListContainer
    {
        [Serializable]
        public class MaterialDropdownEvent : UnityEvent<int>
        {
        }

        [SerializeField] private OptionDataList m_OptionDataList = new OptionDataList();
        public bool highlightCurrentlySelected;
        public int currentlySelected = -1;
        public MaterialDropdownEvent onItemSelected = new MaterialDropdownEvent();

        /// <summary>True while the list is open.</summary>
        public bool isShowing { get; private set; }

        public OptionDataList optionDataList
        {
            get { return m_OptionDataList; }
            set { m_OptionDataList = value; }
        }

        public void Show()
        {
            isShowing = true;
        }

        /// <summary>The user picks an option: it runs, the event is raised, the list closes.</summary>
        public void Select(int selectedItemIndex)
        {
            currentlySelected = selectedItemIndex;
            m_OptionDataList.options[selectedItemIndex].onOptionSelected?.Invoke();
            onItemSelected.Invoke(selectedItemIndex);
            isShowing = false;
        }
    }

    public class MaterialAppBar : MonoBehaviour
    {
        public enum ButtonElement
        {
            Text,
            Icon,
            IconAndText
        }

        [SerializeField] private Image m_PanelGraphic;
        [SerializeField] private Text m_TitleText;
        [SerializeField] private MaterialButton[] m_Buttons;

        public Graphic panelGraphic
        {
            get { return m_PanelGraphic; }
        }

        /// <summary>Set at once: nothing is animated, so animate changes nothing.</summary>
        public void SetPanelColor(Color color, bool animate = true)
        {
            m_PanelGraphic.color = color;
        }

        public void SetTitleTextColor(Color color, bool animate = true)
        {
            m_TitleText.color = color;
        }

        public void SetButtonsGraphicColors(Color color, ButtonElement buttonElement = ButtonElement.IconAndText, bool animate = true)
        {
            foreach (var button in m_Buttons)
            {
                if (buttonElement != ButtonElement.Text) button.iconColor = color;
                if (buttonElement != ButtonElement.Icon) button.text.color = color;
            }
        }
    }

    /// <summary>The look of a switch or checkbox over the engine's toggle, which holds the value.</summary>
    public class ToggleBase : MonoBehaviour
    {
        [SerializeField] private Toggle m_Toggle;

        /// <summary>True while the drawn switch shows on.</summary>
        public bool isShownOn { get; private set; }

        public Toggle toggle
        {
            get { return m_Toggle; }
        }

        public void TurnOn()
        {
            isShownOn = true;
        }

        public void TurnOff()
        {
            isShownOn = false;
        }
    }

    public class ProgressIndicator : MonoBehaviour
    {
        public float currentProgress { get; private set; }

        /// <summary>True while it spins with no progress to show.</summary>
        public bool isIndeterminate { get; private set; }

        public void SetProgress(float progress, bool animated = true)
        {
            currentProgress = Mathf.Clamp01(progress);
            isIndeterminate = false;
        }

        public void StartIndeterminate()
        {
            isIndeterminate = true;
        }
    }

    public class CircularProgressIndicator : ProgressIndicator
    {
    }

    /// <summary>A text that shows one icon glyph.</summary>
    public class VectorImage : Text
    {
        public VectorImageData vectorImageData;
    }

    public static class ToastManager
    {
        /// <summary>The toasts shown so far, the latest last.</summary>
        public static readonly List<string> shown = new List<string>();

        public static void Show(string content)
        {
            shown.Add(content);
        }
    }
}
