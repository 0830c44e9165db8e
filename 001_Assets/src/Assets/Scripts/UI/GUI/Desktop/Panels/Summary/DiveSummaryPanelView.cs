/*
 * Shows and edits one dive's summary. Initialize attaches the controller's callbacks to the fields
 * and buttons, adds autocomplete to location, site and buddy, and leaves the panel disabled until
 * DisplaySingleDive receives a model. That call unlocks the controls, hides the overlay, fills the
 * fields and formats read-only figures with unit and value colours. Disable locks the controls
 * again and covers them. The date and time buttons open pickers seeded from the last displayed
 * model and report the choice back through the callbacks.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Assets.Scripts.Utility;
using Assets.Scripts.Autocomplete.Model;
using Assets.Scripts.Autocomplete.View.Common;
using MaterialUI;
using System;

namespace Assets.Scripts.UI.GUI.Desktop.Panels.Summary
{
    public class DiveSummaryPanelView : MonoBehaviour
    {
        /// <summary>
        /// Read-only figures filled by FormatAndDisplayImmutableData.
        /// </summary>
        [Header("Main Details")]
        public Text MaxDepthText;
        public Text AvgDepthText;
        public Text DiveLengthText;
        public Text SurfaceIntervalText;

        public InputField DiveNumberInputField;
        public InputField LocationInputField;
        public InputField SiteInputField;
        public InputField BuddyInputField;
        public InputField NotesInputField;
        /// <summary>
        /// Their labels are set from the shown dive in DisplaySingleDive.
        /// </summary>
        public Button ChangeDiveDateButton;
        public Button ChangeDiveTimeButton;

        public Text ChangeDiveDateText;
        public Text ChangeDiveTimeText;


        [Header("Disable Overlay")]
        public GameObject DisableOverlay;


        /// <summary>
        /// Last model given to DisplaySingleDive; the date and time buttons read DiveDateTime from
        /// it and are only interactable after such a call.
        /// </summary>
        private DiveSummaryPanelModel panelModel;

        /// <summary>
        /// Initializes the view.
        /// </summary>
        /// <param name="onDiveNumberEdited">Method to call if the dive number is edited.</param>
        /// <param name="onDateChanged">Method to call if the dive date is modified.</param>
        /// <param name="onTimeChanged">Method to call if the dive time is modified.</param>
        /// <param name="onNotesEdited">Method to call if the notes are edited.</param>
        /// <param name="locationDesktopAutoCompleteComponentModel">Model of location to autocomplete with.</param>
        /// <param name="siteDesktopAutoCompleteComponentModel">Model of site to autocomplete with.</param>
        /// <param name="buddyDesktopAutoCompleteComponentModel">Model of buddy to autocomplete with.</param>
        public void Initialize(Action<string> onDiveNumberEdited, Action<DateTime> onDateChanged, Action<DateTime> onTimeChanged, Action<string> onNotesEdited,
            DesktopAutoCompleteComponentModel locationDesktopAutoCompleteComponentModel,
            DesktopAutoCompleteComponentModel siteDesktopAutoCompleteComponentModel,
            DesktopAutoCompleteComponentModel buddyDesktopAutoCompleteComponentModel)
        {
            // Dive number and notes are reported on end of edit, when the field is submitted or
            // loses focus, not on every keystroke.
            DiveNumberInputField.onEndEdit.AddListener(
                    delegate (string diveNumber)
                    {
                        onDiveNumberEdited(diveNumber);
                    });


            ChangeDiveDateButton.onClick.AddListener(delegate()
            {
                OnChangeDiveDateButtonClicked(onDateChanged);
            });

            ChangeDiveTimeButton.onClick.AddListener(delegate
            {
                OnChangeTimeButtonclicked(onTimeChanged);
            });

            NotesInputField.onEndEdit.AddListener(
                delegate (string notes)
                {
                    onNotesEdited(notes);
                });

            // Only the notes field gets extra input validation and an auto-save timer on value
            // change here.
            DetailsUiHelper.AddOnValidateInputActionsTo(NotesInputField);
            DetailsUiHelper.AddAutoSaveTimerForOnValueChanged(NotesInputField);

            AutoCompleteInputComponentFactory.AddDesktopAutoCompleteComponent(LocationInputField, locationDesktopAutoCompleteComponentModel);
            AutoCompleteInputComponentFactory.AddDesktopAutoCompleteComponent(SiteInputField, siteDesktopAutoCompleteComponentModel);
            AutoCompleteInputComponentFactory.AddDesktopAutoCompleteComponent(BuddyInputField, buddyDesktopAutoCompleteComponentModel);

            // Starts locked so nothing can be edited before a dive is displayed.
            Disable();
        }

        private void OnChangeTimeButtonclicked(Action<DateTime> onTimeChanged)
        {
            DateTime dateTime = panelModel.DiveDateTime;
            OnClickDiveTime(dateTime, onTimeChanged);
        }

        private void OnChangeDiveDateButtonClicked(Action<DateTime> onDateChanged)
        {
            DateTime dateTime = panelModel.DiveDateTime;
            OnClickDiveDate(dateTime, onDateChanged);
        }

        private void FormatAndDisplayImmutableData(DiveSummaryPanelModel diveSummaryPanelModel)
        {
            // "F1" always shows one decimal, so 12.34 becomes "12.3" and 5 becomes "5.0"; number
            // and unit get separate colour markup.
            string maxDepth = diveSummaryPanelModel.MaxDepthInSettingsUnits.ToString("F1") + UIStandards.ApplyUnitsColour(UnitFormatter.GetUnitString((int)Settings.LengthUnit));
            maxDepth = UIStandards.ApplyValueColour(maxDepth);

            // "#.0" also keeps one decimal but drops a zero integer part, so 0.8 shows as ".8"
            // while 12.34 shows as "12.3".
            string averageDepth = diveSummaryPanelModel.AverageDepthInSettingsUnits.ToString("#.0") + UIStandards.ApplyUnitsColour(UnitFormatter.GetUnitString((int)Settings.LengthUnit));
            averageDepth = UIStandards.ApplyValueColour(averageDepth);

            string diveTime = UnitFormatter.FriendlyTimeFromSecondsWithUIStandards(diveSummaryPanelModel.DiveTimeSeconds);
            // The surface interval is held in minutes and is turned into seconds first: 45 minutes
            // becomes 2700 seconds before formatting.
            string surfaceInterval = UnitFormatter.FriendlyTimeFromSecondsWithUIStandards(TimeSpan.FromMinutes(diveSummaryPanelModel.SurfaceIntervalMinutes).TotalSeconds);

            MaxDepthText.text = maxDepth;
            AvgDepthText.text = averageDepth;
            DiveLengthText.text = diveTime;
            SurfaceIntervalText.text = surfaceInterval;
        }

        /// <summary>
        /// Launches a DatePicker dialog.
        /// </summary>
        /// <param name="updateDate">The action to execute once the date is selected.</param>
        private void OnClickDiveDate(DateTime date, Action<DateTime> updateDate)
        {
            // The picker starts at the dive's year, month and day; the controller's callback then
            // keeps the stored time of day.
            DialogManager.ShowDatePicker(date.Year, date.Month, date.Day, (DateTime pickedDate) => { updateDate(pickedDate); });
        }

        private void OnClickDiveTime(DateTime dateTimeToEdit, Action<DateTime> onUpdateTime)
        {
            // A custom dialog created by name and given the full date and time, so it can start at
            // the stored time.
            var timePicker = DialogManager.CreateCustomDialog<DesktopDialogTimePicker>("DesktopDialogTimePicker");
            timePicker.Initialize(dateTimeToEdit, onUpdateTime);
            timePicker.Show();
        }

        /// <summary>
        /// Starts the display to show a single dive.
        /// </summary>
        /// <param name="diveSummaryPanelModel">The model of the dive to show.</param>
        public void DisplaySingleDive(DiveSummaryPanelModel diveSummaryPanelModel)
        {
            // Unlocks the same seven controls that Disable locks; the two lists must match or a
            // control stays in the wrong state.
            DetailsUiHelper.SetInteractables(true,
                     DiveNumberInputField,
                     LocationInputField,
                     SiteInputField,
                     BuddyInputField,
                     NotesInputField,
                     ChangeDiveDateButton,
                     ChangeDiveTimeButton);

            DisableOverlay.SetActive(false);

            // Stored here because the date and time buttons, now interactable, read from it.
            panelModel = diveSummaryPanelModel;

            DetailsUiHelper.UpdateUnattendedInputField(DiveNumberInputField, diveSummaryPanelModel.DiveNumber);
            DetailsUiHelper.UpdateUnattendedInputField(LocationInputField, diveSummaryPanelModel.Location);
            DetailsUiHelper.UpdateUnattendedInputField(SiteInputField, diveSummaryPanelModel.Site);
            DetailsUiHelper.UpdateUnattendedInputField(BuddyInputField, diveSummaryPanelModel.Buddy);
            DetailsUiHelper.UpdateUnattendedInputField(NotesInputField, diveSummaryPanelModel.Notes);

            ChangeDiveDateText.text = Settings.FormatDateString(diveSummaryPanelModel.DiveDateTime);

            // Date and time labels follow the user's format settings, so a reload after a settings
            // change reformats them.
            ChangeDiveTimeText.text = UnitFormatter.FormatTime(diveSummaryPanelModel.DiveDateTime, Settings.TimeFormat);

            FormatAndDisplayImmutableData(diveSummaryPanelModel);
        }

        /// <summary>
        /// Disables editing of the panel.
        /// </summary>
        public void Disable()
        {
            DetailsUiHelper.SetInteractables(false,
                     DiveNumberInputField,
                     LocationInputField,
                     SiteInputField,
                     BuddyInputField,
                     NotesInputField,
                     ChangeDiveDateButton,
                     ChangeDiveTimeButton);

            // Field contents are not cleared, so the last dive's values stay under the overlay.
            DisableOverlay.SetActive(true);
        }
    }
}
