// Stand-in for the MaterialUI asset package's dialogs (DialogManager and the dialog classes). Nothing
// is drawn: a dialog records what it shows (texts, options, icon) and holds the callbacks, and
// DialogManager.showing lists the dialogs on screen, so a test or the host answers them as a user
// would (AffirmativeButtonClicked, DismissiveButtonClicked, OnItemClick ...).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace MaterialUI
{
    /// <summary>A dialog's title line and icon.</summary>
    [Serializable]
    public class DialogTitleSection
    {
        public string title;
        public ImageData icon;

        public void SetTitle(string titleText, ImageData icon)
        {
            title = titleText;
            this.icon = icon;
        }
    }

    public class MaterialDialog : MonoBehaviour
    {
        private static readonly List<MaterialDialog> _showing = new List<MaterialDialog>();

        [SerializeField] private bool m_DestroyOnHide = true;
        [SerializeField] private bool m_IsModal;

        /// <summary>Called once the dialog is up (at once: nothing is animated).</summary>
        public Action callbackShowAnimationOver;

        public bool destroyOnHide
        {
            get { return m_DestroyOnHide; }
            set { m_DestroyOnHide = value; }
        }

        /// <summary>A modal dialog is not closed by a click beside it.</summary>
        public bool isModal
        {
            get { return m_IsModal; }
            set { m_IsModal = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }

        /// <summary>The dialogs on screen, the latest last.</summary>
        internal static IReadOnlyList<MaterialDialog> Showing
        {
            get
            {
                // Unity's overloaded == makes a destroyed dialog compare equal to null, so a
                // dialog destroyed without going through Hide drops out of the list here, before
                // any caller reads it.
                _showing.RemoveAll(d => d == null);
                return _showing;
            }
        }

        /// <summary>Readies the dialog before it is shown (sizes are not laid out here).</summary>
        public void Initialize()
        {
            gameObject.SetActive(false);
        }

        public void Show()
        {
            gameObject.SetActive(true);
            _showing.Remove(this);
            _showing.Add(this);
            callbackShowAnimationOver?.Invoke();
        }

        public void ShowModal()
        {
            isModal = true;
            Show();
        }

        public void Hide()
        {
            _showing.Remove(this);
            gameObject.SetActive(false);
            if (destroyOnHide) Destroy(gameObject);
        }

        /// <summary>A click beside the dialog closes it unless it is modal.</summary>
        public void OnBackgroundClick()
        {
            if (!isModal) Hide();
        }
    }

    /// <summary>A dialog with a title and OK / cancel buttons; cancel calls its handler and closes.</summary>
    public abstract class DialogWithButtons : MaterialDialog
    {
        public DialogTitleSection titleSection = new DialogTitleSection();
        public string affirmativeButtonText;
        public string dismissiveButtonText;
        private Action _onDismissiveButtonClicked;

        protected void SetUp(string titleText, ImageData icon, string affirmativeButtonText, Action onDismissiveButtonClicked, string dismissiveButtonText)
        {
            titleSection.SetTitle(titleText, icon);
            this.affirmativeButtonText = affirmativeButtonText;
            this.dismissiveButtonText = dismissiveButtonText;
            _onDismissiveButtonClicked = onDismissiveButtonClicked;
            Initialize();
        }

        public void DismissiveButtonClicked()
        {
            _onDismissiveButtonClicked?.Invoke();
            Hide();
        }
    }

    public class DialogAlert : DialogWithButtons
    {
        [SerializeField] private Text m_BodyText;
        private Action _onAffirmativeButtonClicked;

        public Text bodyText
        {
            get { return m_BodyText; }
        }

        public void Initialize(string bodyText, Action onAffirmativeButtonClicked, string affirmativeButtonText, string titleText, ImageData icon, Action onDismissiveButtonClicked, string dismissiveButtonText)
        {
            m_BodyText.text = bodyText;
            _onAffirmativeButtonClicked = onAffirmativeButtonClicked;
            SetUp(titleText, icon, affirmativeButtonText, onDismissiveButtonClicked, dismissiveButtonText);
        }

        public void AffirmativeButtonClicked()
        {
            _onAffirmativeButtonClicked?.Invoke();
            Hide();
        }
    }

    public class DialogProgress : MaterialDialog
    {
        [SerializeField] private Text m_BodyText;
        [SerializeField] private ProgressIndicator m_ProgressIndicator;
        public DialogTitleSection titleSection = new DialogTitleSection();
        private Action _onCloseButtonClicked;

        public Text bodyText
        {
            get { return m_BodyText; }
        }

        public ProgressIndicator progressIndicator
        {
            get { return m_ProgressIndicator; }
        }

        private void Awake()
        {
            // No prefab supplies the indicator in this stub, so one is built on a child object
            // when the dialog wakes, before Initialize needs it to set progress; in MaterialUI the
            // dialog's prefab holds the indicator.
            var indicator = new GameObject("ProgressIndicator");
            indicator.transform.SetParent(transform, false);
            m_ProgressIndicator = indicator.AddComponent<ProgressIndicator>();
        }

        public void Initialize(string bodyText, string titleText, ImageData icon, bool startStationaryAtZero = true, Action onCloseButtonClicked = null)
        {
            SetBodyText(bodyText);
            titleSection.SetTitle(titleText, icon);
            _onCloseButtonClicked = onCloseButtonClicked;
            if (startStationaryAtZero) m_ProgressIndicator.SetProgress(0f, false);
            else m_ProgressIndicator.StartIndeterminate();
            Initialize();
        }

        public void SetBodyText(string text)
        {
            m_BodyText.text = text;
        }

        /// <summary>The close button: the caller's handler decides whether the dialog goes.</summary>
        public void CloseButtonClicked()
        {
            _onCloseButtonClicked?.Invoke();
        }
    }

    public class DialogCheckboxList : DialogWithButtons
    {
        public string[] options = new string[0];
        public bool[] selectedIndexes = new bool[0];
        private Action<bool[]> _onAffirmativeButtonClicked;
        private Action _onNeutralButtonClicked;

        public void Initialize(string[] options, Action<bool[]> onAffirmativeButtonClicked, string affirmativeButtonText, string titleText, ImageData icon, Action onDismissiveButtonClicked, string dismissiveButtonText, Action onNeutralButtonClicked)
        {
            this.options = options;
            selectedIndexes = new bool[options.Length];
            _onAffirmativeButtonClicked = onAffirmativeButtonClicked;
            _onNeutralButtonClicked = onNeutralButtonClicked;
            SetUp(titleText, icon, affirmativeButtonText, onDismissiveButtonClicked, dismissiveButtonText);
        }

        /// <summary>A click on an option ticks or clears its box.</summary>
        public void OnItemClick(int index)
        {
            selectedIndexes[index] = !selectedIndexes[index];
        }

        public void AffirmativeButtonClicked()
        {
            _onAffirmativeButtonClicked?.Invoke(selectedIndexes);
            Hide();
        }

        public void NeutralButtonClicked()
        {
            _onNeutralButtonClicked?.Invoke();
        }
    }

    public class DialogRadioList : DialogWithButtons
    {
        public string[] options = new string[0];
        public int selectedIndex;
        private Action<int> _onAffirmativeButtonClicked;

        public void Initialize(string[] options, Action<int> onAffirmativeButtonClicked, string affirmativeButtonText, string titleText, ImageData icon, Action onDismissiveButtonClicked, string dismissiveButtonText, int selectedIndexStart = 0)
        {
            this.options = options;
            selectedIndex = selectedIndexStart;
            _onAffirmativeButtonClicked = onAffirmativeButtonClicked;
            SetUp(titleText, icon, affirmativeButtonText, onDismissiveButtonClicked, dismissiveButtonText);
        }

        public void OnItemClick(int index)
        {
            selectedIndex = index;
        }

        public void AffirmativeButtonClicked()
        {
            _onAffirmativeButtonClicked?.Invoke(selectedIndex);
            Hide();
        }
    }

    /// <summary>The radio list offered for a firmware version: no title, OK and cancel.</summary>
    public class DialogFirmwareVersionRadioList : DialogRadioList
    {
    }

    public class DialogSimpleList : MaterialDialog
    {
        public DialogTitleSection titleSection = new DialogTitleSection();
        public OptionDataList optionDataList = new OptionDataList();
        private Action<int> _onItemClick;

        public void Initialize(OptionDataList optionDataList, Action<int> onItemClick, string titleText, ImageData icon)
        {
            this.optionDataList = optionDataList;
            _onItemClick = onItemClick;
            titleSection.SetTitle(titleText, icon);
            Initialize();
        }

        /// <summary>A click on an option picks it and closes the list.</summary>
        public void OnItemClick(int index)
        {
            optionDataList.options[index].onOptionSelected?.Invoke();
            _onItemClick?.Invoke(index);
            Hide();
        }
    }

    /// <summary>The date and time pickers. Both buttons answer: OK with the value picked, cancel with
    /// the value the picker opened with.</summary>
    public abstract class DialogDateTimePicker : MaterialDialog
    {
        public Color accentColor;
        private DateTime _openedWith;
        private Action<DateTime> _onAffirmativeClicked;

        /// <summary>What the user has picked so far.</summary>
        protected abstract DateTime picked { get; set; }

        protected void Open(DateTime value, Action<DateTime> onAffirmativeClicked, Color accentColor)
        {
            picked = _openedWith = value;
            this.accentColor = accentColor;
            _onAffirmativeClicked = onAffirmativeClicked;
            Initialize();
        }

        public void AffirmativeButtonClicked()
        {
            _onAffirmativeClicked?.Invoke(picked);
            Hide();
        }

        public void DismissiveButtonClicked()
        {
            _onAffirmativeClicked?.Invoke(_openedWith);
            Hide();
        }
    }

    public class DialogDatePicker : DialogDateTimePicker
    {
        public DateTime date;

        protected override DateTime picked
        {
            get { return date; }
            set { date = value; }
        }

        public void Initialize(int year, int month, int day, Action<DateTime> onAffirmativeClicked, Color accentColor)
        {
            Open(new DateTime(year, month, Math.Min(day, DateTime.DaysInMonth(year, month))), onAffirmativeClicked, accentColor);
        }
    }

    public class DialogTimePicker : DialogDateTimePicker
    {
        public DateTime time;

        protected override DateTime picked
        {
            get { return time; }
            set { time = value; }
        }

        public void Initialize(DateTime time, Action<DateTime> onAffirmativeClicked, Color accentColor)
        {
            Open(time, onAffirmativeClicked, accentColor);
        }
    }

    public static class DialogManager
    {
        private const string Ok = "OK";
        private const string Cancel = "CANCEL";

        /// <summary>The dialogs on screen, the latest last.</summary>
        public static IReadOnlyList<MaterialDialog> showing
        {
            get { return MaterialDialog.Showing; }
        }

        public static DialogAlert ShowAlert(string bodyText, string titleText, ImageData icon = null)
        {
            return ShowAlert(bodyText, null, Ok, titleText, icon);
        }

        public static DialogAlert ShowAlert(string bodyText, Action onAffirmativeButtonClicked, string affirmativeButtonText, string titleText, ImageData icon = null, Action onDismissiveButtonClicked = null, string dismissiveButtonText = null)
        {
            var dialog = Create<DialogAlert>();
            dialog.Initialize(bodyText, onAffirmativeButtonClicked, affirmativeButtonText, titleText, icon, onDismissiveButtonClicked, dismissiveButtonText);
            dialog.Show();
            return dialog;
        }

        public static DialogProgress ShowProgressLinear(string bodyText)
        {
            return ShowProgressLinear(bodyText, null, null, false);
        }

        public static DialogProgress ShowProgressLinear(string bodyText, string titleText, ImageData icon, bool startStationaryAtZero = true, Action onCloseButtonClicked = null)
        {
            var dialog = CreateProgressLinear();
            dialog.Initialize(bodyText, titleText, icon, startStationaryAtZero, onCloseButtonClicked);
            dialog.ShowModal();
            return dialog;
        }

        public static DialogProgress CreateProgressLinear()
        {
            return Create<DialogProgress>();
        }

        public static DialogCheckboxList ShowCheckboxList(string[] options, Action<bool[]> onAffirmativeButtonClicked, string affirmativeButtonText, string titleText, ImageData icon, Action onDismissiveButtonClicked, string dismissiveButtonText, Action onNeutralButtonClicked)
        {
            var dialog = Create<DialogCheckboxList>();
            dialog.Initialize(options, onAffirmativeButtonClicked, affirmativeButtonText, titleText, icon, onDismissiveButtonClicked, dismissiveButtonText, onNeutralButtonClicked);
            dialog.Show();
            return dialog;
        }

        public static DialogRadioList ShowRadioList(string[] options, Action<int> onAffirmativeButtonClicked, string affirmativeButtonText)
        {
            return ShowRadioList(options, onAffirmativeButtonClicked, affirmativeButtonText, null, null, null, null);
        }

        public static DialogFirmwareVersionRadioList ShowRadioList(string[] options, Action<int> onAffirmativeButtonClicked, Action onDismissiveButtonClicked)
        {
            var dialog = Create<DialogFirmwareVersionRadioList>();
            dialog.Initialize(options, onAffirmativeButtonClicked, Ok, null, null, onDismissiveButtonClicked, Cancel);
            dialog.Show();
            return dialog;
        }

        public static DialogRadioList ShowRadioList(string[] options, Action<int> onAffirmativeButtonClicked, string affirmativeButtonText, string titleText, ImageData icon, Action onDismissiveButtonClicked, string dismissiveButtonText, int selectedIndexStart = 0)
        {
            var dialog = CreateRadioList();
            dialog.Initialize(options, onAffirmativeButtonClicked, affirmativeButtonText, titleText, icon, onDismissiveButtonClicked, dismissiveButtonText, selectedIndexStart);
            dialog.Show();
            return dialog;
        }

        public static DialogRadioList CreateRadioList()
        {
            return Create<DialogRadioList>();
        }

        public static DialogSimpleList CreateSimpleList()
        {
            return Create<DialogSimpleList>();
        }

        public static DialogDatePicker ShowDatePicker(int year, int month, int day, Action<DateTime> onAffirmativeClicked, Color accentColor = default)
        {
            var dialog = Create<DialogDatePicker>();
            dialog.Initialize(year, month, day, onAffirmativeClicked, accentColor);
            dialog.Show();
            return dialog;
        }

        public static DialogTimePicker ShowTimePicker(DateTime time, Action<DateTime> onAffirmativeClicked, Color accentColor = default)
        {
            var dialog = Create<DialogTimePicker>();
            dialog.Initialize(time, onAffirmativeClicked, accentColor);
            dialog.Show();
            return dialog;
        }

        /// <summary>A dialog of the project's own kind; the prefab's name names its object. As in the
        /// package's prefabs, each of its buttons is a MaterialUI button (a MaterialButton beside it).</summary>
        public static T CreateCustomDialog<T>(string dialogPrefabPath) where T : MaterialDialog
        {
            var dialog = Create<T>(dialogPrefabPath);
            foreach (var field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (field.GetValue(dialog) is Button button && ReferenceEquals(button.GetComponent<MaterialButton>(), null))
                    button.gameObject.AddComponent<MaterialButton>();
            }
            return dialog;
        }

        private static T Create<T>(string name = null) where T : MaterialDialog
        {
            // This builds a bare object that holds only the dialog component, named after the type
            // unless a name is given; MaterialUI instead builds each dialog from a prefab.
            return new GameObject(name ?? typeof(T).Name).AddComponent<T>();
        }
    }
}
