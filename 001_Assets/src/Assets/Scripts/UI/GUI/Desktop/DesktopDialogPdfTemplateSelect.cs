/*
 * Shows a dialog for choosing the PDF page layout used to export dive logs: either a preset layout
 * picked from a dropdown or a custom template file. Initialize fills the dropdown, restores the
 * previous selection and wires every button. The dialog does not choose a custom file itself. It
 * only raises a callback, and the custom path is stored through CustomTemplateFilePath. The state
 * field, changed only through SetState, decides whether Export reports a preset file path or the
 * custom path. Export and Cancel both hide the dialog after calling back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Printing.Model;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

namespace Assets.Scripts.UI.GUI.Desktop
{
    public class DesktopDialogPdfTemplateSelect : MaterialDialog
    {
        /// <summary>
        /// The two values accepted by SetState; any other value leaves the state unchanged.
        /// </summary>
        private const int STATE_PRESET_TEMPLATE = 0;
        private const int STATE_CUSTOM_TEMPLATE = 1;
        
        /// <summary>
        /// The keys are the dropdown labels, added in enumeration order, and the same order is used
        /// by SelectedOptionModelValue to map a dropdown index back to its option. FileName is the
        /// base name of the preset PDF, without folder or extension.
        /// </summary>
        public static readonly Dictionary<string, PdfPageLayoutOptionModel> PageLayoutOptionsDictionary =
            new Dictionary<string, PdfPageLayoutOptionModel>
            {
                {"Letter", new PdfPageLayoutOptionModel {Label = "Letter", FileName = "TordefenLetter"}},
                {"A4", new PdfPageLayoutOptionModel {Label = "A4", FileName = "TordefenA4"}},
                {
                    "PersonalOrganizer", new PdfPageLayoutOptionModel
                    {
                        Label = "Personal Organizer - 96mm x 172mm",
                        FileName = "TordefenPersonal"
                    }
                },
                {
                    "Binder", new PdfPageLayoutOptionModel
                    {
                        Label = "Binder - 118mm x 188mm",
                        FileName = "TordefenBinder"
                    }
                }
            };

        public Text SelectedDiveLogsText;
        public Dropdown TemplateDropdown;
        public Button CancelButton;
        public Button ExportButton;
        public Button CustomTemplateSelectFileButton;
        public Text CustomTemplateSelectFileText;

        /// <summary>
        /// Holds STATE_PRESET_TEMPLATE or STATE_CUSTOM_TEMPLATE and is read by the Export handler.
        /// </summary>
        private int state;
        private int _selectedOptionIndex;
        private string _customTemplateFilePath;
        private string _presetTemplateFolderPath;

        /// <summary>
        /// Copies the dictionary values to an array and indexes it, so the index must be within 0
        /// to count minus 1. For example, 3 gives the Binder option.
        /// </summary>
        private PdfPageLayoutOptionModel SelectedOptionModelValue =>
            PageLayoutOptionsDictionary.Values.ToArray()[_selectedOptionIndex];

        /// <summary>
        /// The setter also shows the path in the label beside the select-file button, so the two
        /// never disagree.
        /// </summary>
        public string CustomTemplateFilePath
        {
            get => _customTemplateFilePath;
            set
            {
                _customTemplateFilePath = value;
                CustomTemplateSelectFileText.text = value;
            }
        }

        /// <summary>
        /// The setter moves the dropdown as well, which keeps the stored index and the visible
        /// selection in step.
        /// </summary>
        public int SelectedOptionIndex
        {
            get => _selectedOptionIndex;
            set
            {
                _selectedOptionIndex = value;
                TemplateDropdown.value = _selectedOptionIndex;
            }
        }
       
        public void Initialize(int selectedDivelogs, int previousSelectionIndex,
            string previousSelectedTemplateFilePath, string presetTemplateFolderPath,
            Action onCustomTemplateSelectFileButtonClicked, Action<int,string> onAffirmativeClicked, Action onCancelClicked)
        {
            TemplateDropdown.AddOptions(PageLayoutOptionsDictionary.Keys.ToList());
            SelectedDiveLogsText.text = selectedDivelogs.ToString();
            // Clamping keeps a stale saved index usable. With the four options, 7 becomes 3 and -1
            // becomes 0, so SelectedOptionModelValue cannot index past the array.
            SelectedOptionIndex = Mathf.Clamp(previousSelectionIndex, 0, TemplateDropdown.options.Count - 1);
            CustomTemplateFilePath = previousSelectedTemplateFilePath;
            // Stored for GetPdfTemplateFilePathFromFileName, which only runs when Export is
            // clicked.
            _presetTemplateFolderPath = presetTemplateFolderPath;
            
            CustomTemplateSelectFileButton.onClick.AddListener(() =>
            {
                onCustomTemplateSelectFileButtonClicked();
            });
            if(SelectedOptionModelValue != null){
                SetState(STATE_PRESET_TEMPLATE);
            }else{
                SetState(STATE_CUSTOM_TEMPLATE);
            }


            //Export clicked
            ExportButton.onClick.AddListener(() =>
            {
                string adjustedFilePath = "";

                // In the preset state the path is built from the selected option's file name. In
                // the custom state it is the stored custom path. Any other state would leave the
                // empty string.
                switch (state){
                    case STATE_PRESET_TEMPLATE:
                        adjustedFilePath = GetPdfTemplateFilePathFromFileName(SelectedOptionModelValue.FileName);
                        break;
                    case STATE_CUSTOM_TEMPLATE:
                        adjustedFilePath = CustomTemplateFilePath;
                        break;
                }

                onAffirmativeClicked(SelectedOptionIndex, adjustedFilePath);
                Hide();
            });

            //Dropdown interaction
            TemplateDropdown.onValueChanged.AddListener(value =>
            {
                SelectedOptionIndex = TemplateDropdown.value;
                if(SelectedOptionModelValue == null){
                    SetState(STATE_CUSTOM_TEMPLATE);
                }else{
                    SetState(STATE_PRESET_TEMPLATE);
                }
            });

            //Cancel clicked
            CancelButton.onClick.AddListener(() =>
            {
                onCancelClicked();
                Hide();
            });
        }

        /// <summary>
        /// Shows the custom-file controls only in the custom state. There, Export is enabled as
        /// soon as a path is set, and a null path disables it. An unknown value returns early
        /// without touching the state field.
        /// </summary>
        public void SetState(int newState)
        {
            switch (newState){
                case STATE_PRESET_TEMPLATE:
                    CustomTemplateSelectFileButton.gameObject.SetActive(false);
                    CustomTemplateSelectFileText.gameObject.SetActive(false);
                    ExportButton.GetComponent<MaterialButton>().interactable = true;
                    break;
                case STATE_CUSTOM_TEMPLATE:
                    CustomTemplateSelectFileButton.gameObject.SetActive(true);
                    CustomTemplateSelectFileText.gameObject.SetActive(true);
                    ExportButton.GetComponent<MaterialButton>().interactable = (CustomTemplateFilePath != null);
                    break;
                default:
                    return;
            }

            // Set only after a recognised case, so the Export handler always sees a valid state.
            state = newState;
        }

        private string GetPdfTemplateFilePathFromFileName(string templateName)
        {
            // Plain concatenation with no separator added, so the folder path must end with one.
            // For example, the A4 option yields the folder followed by TordefenA4.pdf.
            return _presetTemplateFolderPath + templateName + ".pdf";
        }
    }
}
