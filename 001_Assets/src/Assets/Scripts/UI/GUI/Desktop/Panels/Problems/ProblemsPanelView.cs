/*
 * Shows a dive's thermal comfort, workload, problems, equipment malfunctions, symptoms, altitude
 * exposure and issue notes, and reports edits through controller callbacks. Initialize fills the
 * six dropdowns from fixed lists and routes each dropdown change through OnItemSelected, so only a
 * valid index reaches its callback. It also gives the notes field validation and an autosave
 * timer, then disables the panel. DisplaySingleDive enables every control, hides the overlay and
 * selects each dropdown from the model's stored strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using NotNullAttribute = JetBrains.Annotations.NotNullAttribute;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Problems
{
    public class ProblemsPanelView : MonoBehaviour
    {
        [NotNull] public Dropdown ThermalComfortDropdown;
        [NotNull] public Dropdown WorkloadDropdown;
        [NotNull] public Dropdown ProblemsDropdown;
        [NotNull] public Dropdown EquipmentMalfunctionsDropdown;
        [NotNull] public Dropdown AnySymptomsDropdown;
        [NotNull] public Dropdown ExposureToAltitudeDropdown;
        [NotNull] public InputField IssueNotesInputField;
        [Header("Disable Overlay")] [NotNull] public GameObject DisableOverlay;

        /// <summary>
        /// Call this once, because each call appends the options and listeners again. The dropdown
        /// callbacks receive option text rather than an index, and the notes callback fires at the
        /// end of an edit.
        /// </summary>
        public void Initialize([NotNull] Action<string> onThermalComfortSelected,
            [NotNull] Action<string> onWorkloadEdited, [NotNull] Action<string> onProblemsEdited,
            [NotNull] Action<string> onEquipmentMalfunctionsEdited, [NotNull] Action<string> onAnySymptomsEdited,
            [NotNull] Action<string> onExposureToAltitudeEdited, [NotNull] Action<string> onIssueNotesEdited)
        {
            ThermalComfortDropdown.AddOptions(DiveDetailsDropdownValueFactory.ThermalComfortDropdownList);
            WorkloadDropdown.AddOptions(DiveDetailsDropdownValueFactory.WorkloadDropdownList);
            ProblemsDropdown.AddOptions(DiveDetailsDropdownValueFactory.ProblemsDropdownList);
            EquipmentMalfunctionsDropdown.AddOptions(DiveDetailsDropdownValueFactory.EquipmentMalfunctionsDropdownList);
            AnySymptomsDropdown.AddOptions(DiveDetailsDropdownValueFactory.AnySymptomsDropdownList);
            ExposureToAltitudeDropdown.AddOptions(DiveDetailsDropdownValueFactory.ExposureToAltitudeOptionsDropdownList);

            // Each dropdown's options list is read when the event fires, so the lookup uses that
            // dropdown's current options.
            ThermalComfortDropdown.onValueChanged.AddListener(index =>
                OnItemSelected(index, ThermalComfortDropdown.options, onThermalComfortSelected));
            WorkloadDropdown.onValueChanged.AddListener(index =>
                OnItemSelected(index, WorkloadDropdown.options, onWorkloadEdited));
            ProblemsDropdown.onValueChanged.AddListener(index =>
                OnItemSelected(index, ProblemsDropdown.options, onProblemsEdited));
            EquipmentMalfunctionsDropdown.onValueChanged.AddListener(index =>
                OnItemSelected(index, EquipmentMalfunctionsDropdown.options, onEquipmentMalfunctionsEdited));
            AnySymptomsDropdown.onValueChanged.AddListener(index =>
                OnItemSelected(index, AnySymptomsDropdown.options, onAnySymptomsEdited));
            ExposureToAltitudeDropdown.onValueChanged.AddListener(index =>
                OnItemSelected(index, ExposureToAltitudeDropdown.options, onExposureToAltitudeEdited));

            IssueNotesInputField.onEndEdit.AddListener(value => onIssueNotesEdited(value));
            DetailsUiHelper.AddOnValidateInputActionsTo(new InputField[] {IssueNotesInputField});
            DetailsUiHelper.AddAutoSaveTimerForOnValueChanged(IssueNotesInputField);

            Disable();
        }

        /// <summary>
        /// Forwards the selected option's text only when the index lies inside the list. With four
        /// options, index 2 sends the third option's text, while -1 or 4 is ignored.
        /// </summary>
        private static void OnItemSelected(int index, List<Dropdown.OptionData> dropdownListItems,
            Action<string> onValidItemSelected)
        {
            if (index >= 0 && index < dropdownListItems.Count)
            {
                onValidItemSelected(dropdownListItems[index].text);
            }
        }

        /// <summary>
        /// Controls are enabled before they are filled. Each dropdown is set up with the same list
        /// its options came from in Initialize, plus the stored string from the model.
        /// </summary>
        public void DisplaySingleDive(ProblemsPanelModel problemsPanelModel)
        {
            DetailsUiHelper.SetInteractables(true, ThermalComfortDropdown,
                WorkloadDropdown, ProblemsDropdown, EquipmentMalfunctionsDropdown, AnySymptomsDropdown,
                ExposureToAltitudeDropdown, IssueNotesInputField);
            DisableOverlay.SetActive(false);

            DetailsUiHelper.UpdateUnattendedInputField(IssueNotesInputField, problemsPanelModel.IssueNotes);
            DetailsUiHelper.SetupDropdown(ThermalComfortDropdown,
                DiveDetailsDropdownValueFactory.ThermalComfortDropdownList, problemsPanelModel.ThermalComfort);
            DetailsUiHelper.SetupDropdown(WorkloadDropdown, DiveDetailsDropdownValueFactory.WorkloadDropdownList,
                problemsPanelModel.Workload);
            DetailsUiHelper.SetupDropdown(ProblemsDropdown, DiveDetailsDropdownValueFactory.ProblemsDropdownList,
                problemsPanelModel.Problems);
            DetailsUiHelper.SetupDropdown(EquipmentMalfunctionsDropdown,
                DiveDetailsDropdownValueFactory.EquipmentMalfunctionsDropdownList,
                problemsPanelModel.EquipmentMalfunctions);
            DetailsUiHelper.SetupDropdown(AnySymptomsDropdown, DiveDetailsDropdownValueFactory.AnySymptomsDropdownList,
                problemsPanelModel.AnySymptoms);
            DetailsUiHelper.SetupDropdown(ExposureToAltitudeDropdown,
                DiveDetailsDropdownValueFactory.ExposureToAltitudeOptionsDropdownList,
                problemsPanelModel.ExposureToAltitude);
        }

        /// <summary>
        /// Turns off all seven controls and shows the overlay; in this class, only
        /// DisplaySingleDive hides the overlay again.
        /// </summary>
        public void Disable()
        {
            DetailsUiHelper.SetInteractables(false, ThermalComfortDropdown,
                WorkloadDropdown, ProblemsDropdown, EquipmentMalfunctionsDropdown, AnySymptomsDropdown,
                ExposureToAltitudeDropdown, IssueNotesInputField);
            DisableOverlay.SetActive(true);
        }
    }
}
