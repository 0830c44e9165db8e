/*
 * Builds the desktop dive-detail panels as a controller and a view on one GameObject, initialises
 * them on the shared local store and a SelectionState, then drives them by setting the selection
 * and raising the fields', dropdowns' and dialogs' own events. Selecting exactly one dive hides
 * every panel's disable overlay and fills the views in the chosen units; selecting none or several
 * shows the overlays again. Edits are checked by reading the dive back from the store. Store and
 * AddDive are shared with the mobile details tests.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Autocomplete.Controller.Desktop;
using Assets.Scripts.Autocomplete.View.Desktop;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.GUI.Desktop;
using Assets.Scripts.UI.GUI.Desktop.Panels.Computer;
using Assets.Scripts.UI.GUI.Desktop.Panels.DiveGraph;
using Assets.Scripts.UI.GUI.Desktop.Panels.Environment;
using Assets.Scripts.UI.GUI.Desktop.Panels.Gases;
using Assets.Scripts.UI.GUI.Desktop.Panels.Gear;
using Assets.Scripts.UI.GUI.Desktop.Panels.Problems;
using Assets.Scripts.UI.GUI.Desktop.Panels.Summary;
using Assets.Scripts.UI.ViewState;
using MaterialUI;
using ProjectTests.LocalStore;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace ProjectTests.DiveDetails
{
    /// <summary>The desktop detail panels (job A6) through their controllers and the real store.</summary>
    [Collection("Engine")]
    public class DesktopPanelTests
    {
        /// <summary>
        /// Dive number n is dated Start plus n days, so dive 42 falls on 2026-02-12, the date the
        /// summary shows.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 1, 1, 9, 30, 0, DateTimeKind.Utc);

        public DesktopPanelTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", ConsoleProcess.TempFolder());
            FrameLoop.Reset();
        }

        internal static LocalCacheToSyncableAdaptor Store()
        {
            // Cast to the adaptor type because the tests call its dive log methods, which the
            // syncable interface does not offer.
            return (LocalCacheToSyncableAdaptor)LocalCacheToSyncableAdaptor.SyncableInstance;
        }

        /// <summary>Stores a dive numbered number with the given site and returns its id.</summary>
        internal static long AddDive(LocalCacheToSyncableAdaptor store, int number, string site = null)
        {
            var log = LocalStoreTests.Parse(number, Start.AddDays(number), new[] { 100, 250, 120 });
            store.AddOrUpdate(log);
            // A dive added without a site keeps a null Site value, which the edit test relies on
            // for the second dive.
            if (site != null)
            {
                var details = store.GetDiveLog(log.DiveID).DiveLogDetails;
                details.Site.Value = site;
                store.UpdateDiveLogDetails(details);
            }
            return log.DiveID;
        }

        /// <summary>A panel as a scene holds it: controller and view on one object, joined.</summary>
        private static (TController, TView) Panel<TController, TView>(Action<TController, TView> join)
            where TController : MonoBehaviour where TView : MonoBehaviour
        {
            var panel = new GameObject(typeof(TController).Name);
            // Both components exist before join runs, so join can link the controller's view field
            // before Initialize is called.
            var view = panel.AddComponent<TView>();
            var controller = panel.AddComponent<TController>();
            join(controller, view);
            return (controller, view);
        }

        private static void Edit(InputField field, string text)
        {
            field.text = text;
            // Setting text raises only onValueChanged; the panels store values on end of edit, so
            // that event is raised here as leaving the field would.
            field.onEndEdit.Invoke(text);
        }

        [Fact]
        public void OneSelectedDiveIsShownInSettingsUnitsAndItsEditsAreStored()
        {
            // Units are set before the panels are initialised; the depth and pressure texts below
            // expect feet and PSI.
            Settings.SetLengthUnits(Settings.LengthUnits.Imperial);
            Settings.SetTankUnits(Settings.TankUnits.PSI);
            var store = Store();
            var first = AddDive(store, 42);
            var second = AddDive(store, 43);
            var selection = new SelectionState();
            var autoComplete = new DesktopAutoCompleteController(store);

            var (summary, summaryView) = Panel<DiveSummaryPanelController, DiveSummaryPanelView>((c, v) => c.DiveSummaryPanelView = v);
            summary.Initialize(store, selection, autoComplete);
            var (environment, environmentView) = Panel<EnvironmentPanelController, EnvironmentPanelView>((c, v) => c.EnvironmentPanelView = v);
            environment.Initialize(store, selection, autoComplete);
            var (gases, gasesView) = Panel<GasesPanelController, GasesPanelView>((c, v) => c.GasesPanelView = v);
            gases.Initialize(store, selection);
            var (gear, gearView) = Panel<GearPanelController, GearPanelView>((c, v) => c.GearPanelView = v);
            gear.Initialize(store, selection, autoComplete);
            var (problems, problemsView) = Panel<ProblemsPanelController, ProblemsPanelView>((c, v) => c.ProblemsPanelView = v);
            problems.Initialize(store, selection);
            var (computer, computerView) = Panel<ComputerPanelController, ComputerPanelView>((c, v) => c.ComputerPanelView = v);
            computer.Initialize(store, selection);
            // The computer and graph overlays are switched on here so that all seven overlays are
            // active before any dive is selected.
            computerView.DisableOverlay.SetActive(true);
            var (graph, graphView) = Panel<DiveGraphPanelController, DiveGraphPanelView>((c, v) => c.DiveGraphView = v);
            graph.Initialize(store, selection);
            graphView.DisableOverlay.SetActive(true);
            var overlays = new[] { summaryView.DisableOverlay, environmentView.DisableOverlay, gasesView.DisableOverlay, gearView.DisableOverlay, problemsView.DisableOverlay, computerView.DisableOverlay, graphView.DisableOverlay };
            Assert.All(overlays, overlay => Assert.True(overlay.activeSelf));

            // Assigning SelectedDives updates every panel synchronously, so the checks follow
            // without running any frames.
            selection.SelectedDives = new List<long> { first };
            Assert.All(overlays, overlay => Assert.False(overlay.activeSelf));
            Assert.True(summaryView.SiteInputField.interactable);
            Assert.Equal("42", summaryView.DiveNumberInputField.text);
            Assert.Contains("103.3", summaryView.MaxDepthText.text);
            Assert.Contains("ft", summaryView.MaxDepthText.text);
            Assert.Equal("2026-02-12", summaryView.ChangeDiveDateText.text);
            Assert.Contains("1A2B3C4D", computerView.CompInfoGroup1ValuesText.text);
            Assert.Equal("42", graphView.DiveNumberHeader.text);
            Assert.NotNull(graphView.GraphManager.PlotModel);
            Assert.Contains("PSI", gasesView.Tank1PressureStartUnitsText.text);

            Edit(summaryView.SiteInputField, "Blue Hole");
            Edit(summaryView.BuddyInputField, "Ann");
            Edit(summaryView.NotesInputField, "Calm");
            Edit(gasesView.Tank1PressureStartInputField, "3000");
            Edit(gearView.TankSizeInputField, "AL80");
            // Setting a dropdown's value raises its change event, which stores the choice: weather
            // 2 is stored as "Cloudy" and dress 3 as "Dry Suit".
            environmentView.WeatherDropdown.value = 2;
            problemsView.ThermalComfortDropdown.value = 1;
            gearView.DressDropdown.value = 3;

            summaryView.ChangeDiveDateButton.onClick.Invoke();
            // The dialog just opened is the last one in DialogManager.showing.
            var datePicker = (DialogDatePicker)DialogManager.showing.Last();
            datePicker.date = new DateTime(2025, 6, 7);
            datePicker.AffirmativeButtonClicked();
            summaryView.ChangeDiveTimeButton.onClick.Invoke();
            var timePicker = (DesktopDialogTimePicker)DialogManager.showing.Last();
            timePicker.OnFullTimeModeClicked();
            timePicker.OnHourButtonClicked(5);
            // The picked date and time are stored together in DiveDate, read back below as
            // 2025-06-07 14:30.
            timePicker.OnButtonOkClicked();

            var reloaded = Store().GetDiveLog(first).DiveLogDetails;
            Assert.Equal("Blue Hole", reloaded.Site.Value);
            Assert.Equal("Ann", reloaded.Buddy.Value);
            Assert.Equal("Calm", reloaded.Notes.Value);
            // Typed as "3000", stored as "3000.00", and shown again as "3000" when the dive is
            // reselected.
            Assert.Equal("3000.00", reloaded.Tank1PressureStart.Value);
            Assert.Equal("AL80", reloaded.TankSize.Value);
            Assert.Equal("Cloudy", reloaded.Weather.Value);
            Assert.Equal(DiveDetailsDropdownValueFactory.ThermalComfortDropdownList[1], reloaded.ThermalComfort.Value);
            Assert.Equal("Dry Suit", reloaded.Dress.Value);
            Assert.Equal(new DateTime(2025, 6, 7, 14, 30, 0), reloaded.DiveDate);
            // Only the selected dive was edited; the other dive's site is still null.
            Assert.Null(Store().GetDiveLog(second).DiveLogDetails.Site.Value);

            selection.SelectedDives = new List<long> { second };
            // Switching dives reloads every field, emptying the ones the other dive has no value
            // for.
            Assert.Equal("", summaryView.SiteInputField.text);
            Assert.Equal(0, environmentView.WeatherDropdown.value);
            selection.SelectedDives = new List<long> { first };
            Assert.Equal("Blue Hole", summaryView.SiteInputField.text);
            Assert.Equal(2, environmentView.WeatherDropdown.value);
            Assert.Equal("3000", gasesView.Tank1PressureStartInputField.text);
            Assert.Equal("2:30 PM", summaryView.ChangeDiveTimeText.text);

            // Two selected dives bring the overlays back, make the site field read-only and clear
            // the graph's plot.
            selection.SelectedDives = new List<long> { first, second };
            Assert.All(overlays, overlay => Assert.True(overlay.activeSelf));
            Assert.False(summaryView.SiteInputField.interactable);
            Assert.Null(graphView.GraphManager.PlotModel);
            selection.SelectedDives = new List<long>();
            Assert.All(overlays, overlay => Assert.True(overlay.activeSelf));
        }

        [Fact]
        public void TypedNotesSaveThemselvesOnceTheAutosaveDelayHasPassed()
        {
            Settings.AutoSaveNoteIntervalIndex = 1;
            var store = Store();
            var id = AddDive(store, 5);
            var selection = new SelectionState();
            var (summary, view) = Panel<DiveSummaryPanelController, DiveSummaryPanelView>((c, v) => c.DiveSummaryPanelView = v);
            summary.Initialize(store, selection, new DesktopAutoCompleteController(store));
            selection.SelectedDives = new List<long> { id };

            // Only the text is set, with no end-of-edit event, so only the autosave can store it.
            view.NotesInputField.text = "Drift";
            FrameLoop.Tick(6f);
            // Six seconds after typing nothing is stored yet.
            Assert.Null(Store().GetDiveLog(id).DiveLogDetails.Notes.Value);
            view.NotesInputField.text = "Drift dive";
            FrameLoop.Tick(6f);
            FrameLoop.Tick(5f);
            // After the second edit, ticks of 6 s and 5 s store the latest text.
            Assert.Equal("Drift dive", Store().GetDiveLog(id).DiveLogDetails.Notes.Value);
        }

        [Fact]
        public void TypingIntoSiteOffersTheEarlierSitesAndPickingOneStoresIt()
        {
            var store = Store();
            AddDive(store, 1, "Blue Hole");
            AddDive(store, 2, "Blue Lagoon");
            AddDive(store, 3, "Reef");
            var current = AddDive(store, 4);
            var selection = new SelectionState();
            new GameObject("EventSystem").AddComponent<EventSystem>();
            var (summary, view) = Panel<DiveSummaryPanelController, DiveSummaryPanelView>((c, v) => c.DiveSummaryPanelView = v);
            summary.Initialize(store, selection, new DesktopAutoCompleteController(store));
            selection.SelectedDives = new List<long> { current };
            // The suggestions view belongs to the autocomplete component on the site field.
            var suggestions = view.SiteInputField.GetComponent<DesktopAutoCompleteComponent>().SuggestionsView;
            Assert.False(suggestions.gameObject.activeSelf);

            view.SiteInputField.ActivateInputField();
            // "bl" matches both sites starting with Blue and not "Reef"; the list is checked in
            // order, Blue Hole first.
            view.SiteInputField.text = "bl";
            Assert.True(suggestions.gameObject.activeSelf);
            Assert.Equal(new[] { "Blue Hole", "Blue Lagoon" }, suggestions.Suggestions);

            // Only active buttons are listed, so index 1 is the second suggestion, "Blue Lagoon";
            // picking it stores the site with no end-of-edit call.
            suggestions.gameObject.GetComponentsInChildren<Button>(false)[1].onClick.Invoke();
            Assert.False(suggestions.gameObject.activeSelf);
            Assert.Equal("Blue Lagoon", view.SiteInputField.text);
            Assert.Equal("Blue Lagoon", Store().GetDiveLog(current).DiveLogDetails.Site.Value);
        }
    }
}
