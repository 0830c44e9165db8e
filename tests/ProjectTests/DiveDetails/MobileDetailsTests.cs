/*
 * Builds MobileDetailsController on a GameObject, sets up its detail fields as a scene would,
 * opens it for one dive id and drives its popup editors, then reads the dive back from the store.
 * It reuses DesktopPanelTests' store and AddDive, so dive 41's site "Reef" is there to be offered
 * as a suggestion when dive 42 is edited. OK saves an edit, Cancel drops it, and a dropdown change
 * is stored without any editor.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.UI.DiveDetails;
using Assets.Scripts.UI.ViewState;
using UnityEngine;
using Xunit;

namespace ProjectTests.DiveDetails
{
    /// <summary>The mobile dive details screen (job A6) through its controller and the real store.</summary>
    [Collection("Engine")]
    public class MobileDetailsTests
    {
        public MobileDetailsTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", ConsoleProcess.TempFolder());
            FrameLoop.Reset();
        }

        /// <summary>A detail field as the scene sets it up: its id, title and editor type.</summary>
        private static void Field(InputFieldData field, string fieldName, ElementFieldType type)
        {
            // FieldName takes a DiveLogDetailFieldIds value, and the popup editor shows the Title,
            // for example "Site:".
            field.FieldName = fieldName;
            field.Title = fieldName + ":";
            field.ElementFieldType = type;
        }

        [Fact]
        public void OpensForADiveIdAndItsPopupEditorsSave()
        {
            Settings.SetLengthUnits(Settings.LengthUnits.Imperial);
            var store = DesktopPanelTests.Store();
            DesktopPanelTests.AddDive(store, 41, "Reef");
            var id = DesktopPanelTests.AddDive(store, 42, "Blue Hole");
            var details = new GameObject("Details").AddComponent<MobileDetailsController>();
            details.HeaderObject = new GameObject("Header");
            Field(details.SiteInputFieldData, DiveLogDetailFieldIds.Site, ElementFieldType.InputField);
            Field(details.BuddyInputFieldData, DiveLogDetailFieldIds.Buddy, ElementFieldType.InputField);
            Field(details.NotesInputFieldData, DiveLogDetailFieldIds.Notes, ElementFieldType.TextArea);
            // Each of the six tank input fields gets a child object with a Text before Initialize
            // runs.
            foreach (var tankField in new[] { details.Tank1PressureStart_InputFieldData, details.Tank1PressureEnd_InputFieldData, details.Tank1AverageSac_InputFieldData,
                         details.Tank2PressureStart_InputFieldData, details.Tank2PressureEnd_InputFieldData, details.Tank2AverageSac_InputFieldData })
            {
                var units = new GameObject("Units");
                units.AddComponent<UnityEngine.UI.Text>();
                units.transform.SetParent(tankField.InputField.transform);
            }
            details.Initialize(store, new SelectionState());

            details.OpenDetails(id);
            Assert.True(details.gameObject.activeSelf);
            Assert.Equal("Dive #42", details.DiveInfoTitleHeader.text);
            Assert.Contains("103.3", details.DiveInfoValuesText.text);
            Assert.Equal("Blue Hole", details.SiteInputFieldData.InputField.text);

            // Selecting a field opens the shared editor panel with its title and current value;
            // suggestions stay hidden until text is typed.
            details.SiteInputFieldData.OnSelect(null);
            var editor = details.UserInputFieldPanel;
            Assert.True(editor.gameObject.activeSelf);
            Assert.Equal("Site:", editor.TitleText.text);
            Assert.Equal("Blue Hole", editor.InputField.text);
            Assert.False(editor.SuggestionsView.gameObject.activeSelf);
            editor.InputField.text = "R";
            // "R" matches only the other dive's "Reef".
            Assert.Equal(new[] { "Reef" }, editor.SuggestionsView.Suggestions);
            editor.SuggestionsView.gameObject.GetComponentsInChildren<UnityEngine.UI.Button>(false)[0].onClick.Invoke();
            // The first active suggestion fills in "Reef", and OK closes the editor and writes the
            // value back to the detail field.
            editor.OkButton.onClick.Invoke();
            Assert.False(editor.gameObject.activeSelf);
            Assert.Equal("Reef", details.SiteInputFieldData.InputField.text);

            // Notes was set up as a TextArea, so it opens the text area panel, which keeps the
            // newline.
            details.NotesInputFieldData.OnSelect(null);
            details.UserInputFieldPanelTextArea.InputField.text = "Calm\nwarm";
            details.UserInputFieldPanelTextArea.OkButton.onClick.Invoke();
            details.BuddyInputFieldData.OnSelect(null);
            editor.InputField.text = "Ann";
            // Cancel drops the typed "Ann", so Buddy is still null in the store.
            editor.CancelButton.onClick.Invoke();
            // The dropdown change is stored at once; weather 2 is stored as "Cloudy".
            details.WeatherDropdown.value = 2;

            var reloaded = DesktopPanelTests.Store().GetDiveLog(id).DiveLogDetails;
            Assert.Equal("Reef", reloaded.Site.Value);
            Assert.Equal("Calm\nwarm", reloaded.Notes.Value);
            Assert.Null(reloaded.Buddy.Value);
            Assert.Equal("Cloudy", reloaded.Weather.Value);
        }
    }
}
