/*
 * Drives the whole app end to end. Each test starts it with Program.Start on the frame loop, feeds
 * it the host's text commands through HostCommands, and checks the scene, the local store and the
 * files left in a per-test data folder. Run executes command lines and ticks the frames each one
 * asks for, WaitFor ticks and sleeps until work done on worker tasks shows up, and Show captures
 * what the host prints for a selector. Environment variables, the frame loop, the dialog list and
 * the Settings statics are process-wide, so the Engine collection keeps these tests from running
 * in parallel, and several tests put changed settings back before they end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.UI.GUI.CommonUI.SettingsSelection;
using Assets.Scripts;
using Assets.Scripts.UI.GUI.Desktop;
using Assets.Scripts.UI.GUI.Mobile;
using Assets.Scripts.UI.DeviceCommunication.ConnectPanelParent;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel.DeviceList;
using ProjectTests.DiveLogs;
using Assets.Scripts.UI.GUI.Desktop.Panels.DiveGraph;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using ProjectTests.Selection;
using DynamicPanels;
using Host;
using MaterialUI;
using UnityEngine;
using Xunit;

namespace ProjectTests.App
{
    /// <summary>The app as the host example starts it (composition root on a root object, frame
    /// loop), driven through its handlers with the host's commands.</summary>
    [Collection("Engine")]
    public class AppStartTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder. The
        /// constructor makes it the app's persistent data path, so profiles, PlayerPrefs.json and
        /// the saved layout all land under it.
        /// </summary>
        private readonly string _root = ConsoleProcess.TempFolder();
        private readonly HostCommands _commands = new HostCommands();

        /// <summary>
        /// Runs before every test: it points the app's data path and the radio's device file at
        /// this test's folder, then clears the frame loop.
        /// </summary>
        public AppStartTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", _root);
            // No bonded dive computer, so the start downloads no dives.
            var devices = Path.Combine(_root, "devices.csv");
            // One line in the radio's format: hex address, name, le for Low Energy, class of
            // device 0, PIN 123456, bonded false.
            File.WriteAllLines(devices, new[] { "E4A1B2C3D4F5,Tordefen LE,le,0,123456,false" });
            // Tests that need the bonded computer point this variable at the BluetoothDevices.csv
            // beside the program before they start the app.
            Environment.SetEnvironmentVariable("TORDEFEN_BLUETOOTH_DEVICES", devices);
            FrameLoop.Reset();
        }

        /// <summary>
        /// Starts the desktop app (false) or the mobile app (true) afresh. Reset runs again here
        /// because the settings test starts the app a second time after quitting.
        /// </summary>
        private static void Start(bool mobile)
        {
            // The engine's thread: the scripts' async void work is not the test runner's to await.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
            FrameLoop.Reset();
            Program.Start(mobile);
            // Three frames of 0.05 s let the start's per-frame work run before a test looks up
            // objects.
            for (var i = 0; i < 3; i++) FrameLoop.Tick(0.05f);
        }

        /// <summary>
        /// Executes the lines in order. A line that sets LastError fails the test at once, with the
        /// error as the message, and the later lines never run. Otherwise it ticks the number of
        /// frames the command returns, so a command asking for 5 frames gets 0.25 s of game time.
        /// </summary>
        private void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                var frames = _commands.Run(line);
                Assert.True(_commands.LastError == null, _commands.LastError);
                for (var i = 0; i < frames; i++) FrameLoop.Tick(0.05f);
            }
        }

        /// <summary>Runs frames until the condition holds (the dive list refreshes on worker tasks).</summary>
        private static void WaitFor(Func<bool> condition)
        {
            // The limit is ten seconds of wall-clock time, not a number of frames, and the 10 ms
            // sleep gives worker tasks real time between frames. The condition is checked once
            // more after the loop, so a timeout fails as a plain assertion; a condition that is
            // already true ticks no frame.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && watch.Elapsed < TimeSpan.FromSeconds(10))
            {
                FrameLoop.Tick(0.05f);
                System.Threading.Thread.Sleep(10);
            }
            Assert.True(condition());
        }

        private static T Find<T>(string objectName = null) where T : Component
        {
            // The selector is the component's type name, plus @ and the object name when one is
            // given: Find<SettingPropertyMaster>("LengthUnit") asks for
            // SettingPropertyMaster@LengthUnit. The cast throws if the found object has another
            // type.
            return (T)HostCommands.Find(typeof(T).Name + (objectName == null ? "" : "@" + objectName));
        }

        private static Panel[] Panels()
        {
            // These are the panels of the DynamicPanelView the host finds. Tests read the width of
            // panel 0 to tell which layout is loaded: 600 before the cloud layout, 960 after it.
            return Find<DynamicPanelView>().canvas.Panels.ToArray();
        }

        [Fact]
        public void StartsAsGuestWithTheStoreAndTheImportedDiveListedExportsItAndQuitSaves()
        {
            // The file name carries 42, and the exported CSV's row is later expected to contain
            // 42.
            var log = Path.Combine(_root, "1A2B3C4D_42_20260101093000.swlogdata");
            File.WriteAllBytes(log, DiveLogParsingTests.PnfLog(10, 2000, 100, 250, 120));
            var csv = Path.Combine(_root, "dive.csv");
            // A saved user without a profile folder: the start falls back to the guest and makes no folder for it.
            File.WriteAllText(Path.Combine(_root, "PlayerPrefs.json"), "{\"savedEmail\":\"nobody@example.com\"}");
            Start(false);
            var app = Find<AppInitializer>();
            Assert.True(app.UserProfiles.GetLastActiveUser().IsGuest);
            Assert.True(File.Exists(Path.Combine(_root, "guest", "TordefenDesktop.db")));
            Assert.False(Directory.Exists(Path.Combine(_root, "nobody@example.com")));
            // The radio file names no bonded computer and the store is new, so the list starts
            // empty.
            var table = Find<DesktopDiveList>().Table;
            Assert.Equal(0, table.data.Count);

            // The app's file browser returns the path held in this variable, so the import reads
            // the log written above.
            Environment.SetEnvironmentVariable("TORDEFEN_FILE_BROWSER_PICK", log);
            Run("call HeaderMenu FileButton", "call DesktopFileMenuController BrowseForSwlogzpFiles", "tick 5");
            // The import reports its count in an alert, which is the last dialog showing.
            Assert.Contains("Imported 1 dive", ((DialogAlert)DialogManager.showing.Last()).bodyText.text);
            Run("answer ok");
            WaitFor(() => table.data.Count == 1);
            // The row's uid is the stored dive's DiveID as text, which ties the table row to the
            // store.
            Assert.Equal(app.LocalCache.GetDiveLogList().Single().DiveID.ToString(), table.data[0].uid);
            // A filter text that matches no dive empties the table. Typing with no text clears the
            // filter and brings the dive back.
            Run("type FilterDivesByText FilterInputField nowhere");
            WaitFor(() => table.data.Count == 0);
            Run("type FilterDivesByText FilterInputField");
            WaitFor(() => table.data.Count == 1);

            Environment.SetEnvironmentVariable("TORDEFEN_FILE_BROWSER_PICK", csv);
            // Row 0 is clicked before the export, and the browser now returns csv as the target
            // path.
            Run("call Table@Table ClickCell 0 1", "call HeaderMenu FileButton", "call HeaderMenu FileButton", "call DesktopFileMenuController ExportAsCSV", "tick 5");
            // The variable is process-wide, so it is cleared before any later file browser could
            // return the CSV path.
            Environment.SetEnvironmentVariable("TORDEFEN_FILE_BROWSER_PICK", null);
            // Index 1 skips the file's first line.
            Assert.Contains("42", File.ReadAllLines(csv)[1]);
            Assert.Contains("exported", ((DialogAlert)DialogManager.showing.Last()).bodyText.text);
            Run("answer cancel", "quit");

            // Quitting stops the frame loop and saves. PlayerPrefs.json now names the guest in
            // place of the address written before the start, and the guest folder holds the panel
            // layout.
            Assert.True(FrameLoop.HasQuit);
            Assert.Contains("\"savedEmail\":\"guest\"", File.ReadAllText(Path.Combine(_root, "PlayerPrefs.json")));
            Assert.True(File.Exists(Path.Combine(_root, "guest", "currentLayout.Layout")));
        }

        /// <summary>The host's verbs: show reads the table, the detail panels (a tab picked by its
        /// id), the account panels and the sync line, held keys make ctrl- and shift-clicks, the
        /// pickers take typed values, and each export goes to the path picked before it.</summary>
        [Fact]
        public void HostShowsTheTableAndPanelsHoldsKeysAnswersPickersAndPicksPaths()
        {
            // Three dives go into the store before the start, so the list shows them without a
            // download. The CloudStandIn lives until the test ends, for the registration and the
            // sync below.
            TestDives.AddThree(LocalCacheToSyncableAdaptor.SyncableInstance);
            using var cloud = new ProjectTests.Cloud.CloudStandIn();
            Start(false);
            var table = Find<DesktopDiveList>().Table;
            WaitFor(() => table.data.Count == 3);
            // key LeftControl holds Control until a bare key releases it. Clicking row 0 and then
            // ctrl-clicking row 2 selects two rows, which show marks with "  * ".
            Run("call Table@Table ClickCell 0 1", "key LeftControl", "call Table@Table ClickCell 2 1", "key");
            Assert.StartsWith("  | # | Date | Site", Show("Table")[0]);
            Assert.Equal(2, Show("Table").Count(l => l.StartsWith("  * ")));
            // A shift-click on row 0 then marks all three rows.
            Run("key LeftShift", "call Table@Table ClickCell 0 1", "key");
            Assert.Equal(3, Show("Table").Count(l => l.StartsWith("  * ")));

            // A plain click on row 1 leaves one dive selected. The date and time pickers take
            // their answers as typed text, and both land in the stored DiveDate as 2026-07-04
            // 15:45.
            Run("call Table@Table ClickCell 1 1", "call DiveSummaryPanelView ChangeDiveDateButton", "answer 2026-07-04",
                "call DiveSummaryPanelView ChangeDiveTimeButton", "answer 15:45");
            var dive = Find<AppInitializer>().LocalCache.GetDiveLog(SelectionState.Instance.SelectedDives.Single());
            Assert.Equal(new DateTime(2026, 7, 4, 15, 45, 0), dive.DiveLogDetails.DiveDate);
            Assert.Equal(new[] { "  " + dive.GetDiveNumber() }, Show("Text@DiveNumberHeader"));
            Assert.Contains("  2026-07-04", Show("DiveSummaryPanelView"));
            // Tab 1 of the Environment panel is picked by its id. The typed air temperature shows
            // in brackets, as an input field does, and is stored as the string 28; weather value 2
            // shows as Cloudy.
            Run("call Panel@Environment set_ActiveTab 1", "type EnvironmentPanelView AirTempInputField 28", "call Dropdown@WeatherDropdown set_value 2");
            Assert.Contains("  [28]", Show("EnvironmentPanelView"));
            Assert.Contains("  Cloudy", Show("EnvironmentPanelView"));
            Assert.Equal("28", Find<AppInitializer>().LocalCache.GetDiveLog(dive.DiveID).DiveLogDetails.AirTemperature.Value);

            var exports = new[] { Path.Combine(_root, "a.uddf"), Path.Combine(_root, "b.uddf") };
            // Each pass picks its own path before it exports, so both UDDF files must exist at the
            // end; cancel dismisses each export's alert.
            foreach (var export in exports)
            {
                Run("pick " + export, "call HeaderMenu FileButton", "call DesktopFileMenuController ExportAsUDDF", "tick 5", "answer cancel");
            }
            // Send with the recovery field still empty gives the invalid-address message.
            Run("call HeaderMenu ProfileButton", "call LoginPanelController ForgotPasswordButton", "call RecoverPasswordPanelController SendButton");
            Assert.Equal(new[] { "  Please ensure you have written a valid email address" }, Show("RecoverPasswordPanelController"));
            // The address typed in the recovery panel is the one that gets registered, as Verify
            // below confirms, so Back carries it to the login panel for Register.
            Run("type RecoverPasswordPanelController EmailInputField diver@example.org", "call RecoverPasswordPanelController BackButton",
                "call LoginPanelController RegisterButton", "type RegisterPanelController PasswordInputField secret",
                "type RegisterPanelController ConfirmPasswordInputField secret", "call RegisterPanelController RegisterButton");
            // Once the cloud has answered, the registration alert is the only dialog.
            WaitFor(() => DialogManager.showing.Count == 1);
            cloud.Verify("diver@example.org");
            // ok closes that alert. Sign-in then uses the same address with the password secret,
            // which the cloud accepts now that Verify has run.
            Run("answer ok", "type LoginPanelController PasswordInputField secret", "call LoginPanelController SignInButton");
            WaitFor(() => Show("DesktopLoggedInProfilePanelController").Contains("  diver@example.org"));
            // cancel answers the dialog still showing after sign-in. Sync then runs, and the test
            // waits for its Last Time Synced line.
            Run("answer cancel", "call DesktopProfileView SyncButton");
            WaitFor(() => Show("DesktopProfileView").Any(l => l.StartsWith("  Last Time Synced: ")));
            // A bare pick clears the picked path before quitting.
            Run("pick", "quit");
            Assert.All(exports, export => Assert.True(File.Exists(export)));
        }

        [Fact]
        public void SettingsWidgetsChangeUnitsAndDateFormatAndTheLayoutIsSavedOnQuitAndRestored()
        {
            // One stored dive, number 42, dated 31 January 2026 09:30, is selected directly in
            // SelectionState after the start.
            var id = TestDives.Add(LocalCacheToSyncableAdaptor.SyncableInstance, 42, new DateTime(2026, 1, 31, 9, 30, 0), 0x1A2B3C4D, 31.5f, 1234);
            Start(false);
            SelectionState.Instance.SelectedDives = new List<long> { id };
            var graph = Find<DiveGraphPanelController>().DiveGraphView;
            // Before any change, the date header reads year-month-day, the depth ends in m and the
            // first panel is 600 wide.
            Assert.Equal("2026-01-31", graph.DateHeader.text);
            Assert.EndsWith("m", graph.MaxDepthHeader.text);
            Assert.Equal(600f, ((RectTransform)Panels()[0].transform).sizeDelta.x);

            // The two answers of 1 turn length to Imperial and dates to DMY, as the asserts show.
            // LoadTordefenCloudLayout then widens the first panel to 960, and no dialog is left
            // open.
            Run("call DropdownMenuView@SettingsMenu Open", "call InputSelectionWidget@LengthUnit _button", "answer 1",
                "call InputSelectionWidget@DateFormat _button", "answer 1", "call DynamicPanelView LoadTordefenCloudLayout");
            Assert.Equal(Settings.LengthUnits.Imperial, Settings.LengthUnit);
            Assert.Equal("ft", Settings.FriendlyLengthUnit);
            Assert.Equal("Feet", Find<SettingPropertyMaster>("LengthUnit").SelectionName);
            Assert.Equal("31/01/2026", graph.DateHeader.text);
            Assert.EndsWith("ft", graph.MaxDepthHeader.text);
            Assert.Empty(DialogManager.showing);
            Assert.Equal(960f, ((RectTransform)Panels()[0].transform).sizeDelta.x);

            // Quit saves the layout under the guest folder.
            Run("quit");
            Assert.True(FrameLoop.HasQuit);
            Assert.True(File.Exists(Path.Combine(_root, "guest", "currentLayout.Layout")));

            // The length unit is set back to Metric in memory before the restart. Reading Imperial
            // after the start therefore proves that the start restores the saved choice; the 960
            // width of the saved layout comes back too.
            Settings.SetLengthUnits(Settings.LengthUnits.Metric);
            Start(false);
            Assert.Equal(Settings.LengthUnits.Imperial, Settings.LengthUnit);
            Assert.Equal(Settings.DateTimeUnits.DMY, Settings.DateFormat);
            Assert.Equal(960f, ((RectTransform)Panels()[0].transform).sizeDelta.x);
            // Settings are static and shared with later tests, so both are put back to Metric and
            // YMD.
            Settings.LengthUnit = Settings.LengthUnits.Metric;
            Settings.DateFormat = Settings.DateTimeUnits.YMD;
        }
    
        /// <summary>A16 from the start: the bonded dive computer is listed at the connect tab and
        /// reconnected, and its dives are downloaded into the store the dive list shows.</summary>
        [Fact]
        public void TheBondedDiveComputerIsListedAtTheConnectMenuAndItsDivesDownloadedIntoTheList()
        {
            // Points the radio at the device file beside the program, which holds the device
            // C0FFEE123456 that the test waits for in the linked list.
            Environment.SetEnvironmentVariable("TORDEFEN_BLUETOOTH_DEVICES", Path.Combine(AppContext.BaseDirectory, "BluetoothDevices.csv"));
            Start(false);
            Run("call HeaderMenu ConnectButton");
            // linkedDeviceList is a private field of ScanningPanelView, so it is read by
            // reflection. Its Items are keyed by strings such as C0FFEE123456.
            var linked = (BTDeviceSimpleList)typeof(ScanningPanelView).GetField("linkedDeviceList", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)
                .GetValue(Find<ScanningPanelView>());
            WaitFor(() => linked.Items.ContainsKey("C0FFEE123456"));
            var table = Find<DesktopDiveList>().Table;
            // The download lands three dives in both the table and the store.
            WaitFor(() => table.data.Count == 3);
            Assert.Equal(3, Find<AppInitializer>().LocalCache.GetDiveLogList().Count());
            Run("quit");
            Assert.True(FrameLoop.HasQuit);
        }

        /// <summary>The lines the host's show prints for the selector.</summary>
        private string[] Show(string selector)
        {
            // After this call the host's Output stays on this writer, so the output of later
            // commands goes to it too. The text is split on \n with empty lines dropped, and show
            // prints nothing for a hidden view, so an empty array means the view is not shown.
            // LastError is not checked here.
            var output = new StringWriter();
            _commands.Output = output;
            _commands.Run("show " + selector);
            return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries);
        }

        /// <summary>A4, A6, A12, A15-A17 on screen: the desktop views show the texts they write; the
        /// focused site field lists an earlier site; a clicked table takes the arrow keys.</summary>
        [Fact]
        public void DesktopViewsShowTheirTextsAndTheFocusedFieldAndTableTakeTheUsersInput()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_BLUETOOTH_DEVICES", Path.Combine(AppContext.BaseDirectory, "BluetoothDevices.csv"));
            Start(false);
            var table = Find<DesktopDiveList>().Table;
            WaitFor(() => table.data.Count == 3);
            // Row 2 gets the site Blue Hole. Then row 0 is clicked, and DownArrow, released again
            // by the bare key, moves the selection to row 1.
            Run("call Table@Table ClickCell 2 1", "type DiveSummaryPanelView SiteInputField Blue Hole", "call Table@Table ClickCell 0 1",
                "key DownArrow", "key");
            Assert.Equal(new[] { table.data[1].uid }, table.selectedUids);
            // The graph view fills from worker tasks. Its first line equals the first column of
            // row 1, which shows that it follows the arrow-key selection.
            WaitFor(() => Show("DiveGraphPanelView").Length == 6 && Show("DiveGraphPanelView")[0] == "  " + table.data[1].elements[0]);
            // Focusing the site field and typing bl lists the earlier site Blue Hole under the
            // typed text, although the case of the first letter differs.
            Run("call InputField@SiteInputField OnPointerClick", "type DiveSummaryPanelView SiteInputField bl");
            Assert.Equal(new[] { "  [bl]", "  Blue Hole" }, Show("InputField@SiteInputField"));
            // Clicking the suggestion writes it to row 1's stored dive.
            Run("call Button@Blue_Hole OnPointerClick");
            Assert.Equal("Blue Hole", Find<AppInitializer>().LocalCache.GetDiveLog(long.Parse(table.data[1].uid)).DiveLogDetails.Site.Value);

            Run("call HeaderMenu SettingsButton");
            // Depth units start as Meters, answer 1 turns them to Feet, and Metric is restored at
            // once for later tests.
            Assert.Equal(new[] { "  Depth Units", "  Meters" }, Show("InputSelectionWidget@LengthUnit"));
            Run("call InputSelectionWidget@LengthUnit _button", "answer 1");
            Assert.Equal(new[] { "  Depth Units", "  Feet" }, Show("InputSelectionWidget@LengthUnit"));
            Settings.LengthUnit = Settings.LengthUnits.Metric;
            // Sign in with an empty email gives the invalid-address message.
            Run("call HeaderMenu ProfileButton", "call LoginPanelController SignInButton");
            Assert.Equal(new[] { "  Please ensure you have written a valid email address" }, Show("LoginPanelController"));

            Run("call HeaderMenu ConnectButton");
            // Once scanning has found the classic device, its card shows four lines: name,
            // address, radio type and 0.
            WaitFor(() => Show("DiscoveredDeviceComponent@Tordefen_Classic").Length == 4);
            Assert.Equal(new[] { "  Tordefen Classic", "  1A2B3C4D5E6F", "  Bluetooth Classic", "  0" }, Show("DiscoveredDeviceComponent@Tordefen_Classic"));
            Run("call DiscoveredDeviceComponent@Tordefen_Classic OnPointerClick");
            // Connecting is awaited on the panel's first line, and Disconnect brings back the
            // scanning panel.
            WaitFor(() => Show("ConnectedPanelView").FirstOrDefault()?.StartsWith("  Connected to ") == true);
            Assert.EndsWith("Bluetooth Classic", Show("ConnectedPanelView")[0]);
            Run("call ConnectedPanelView DisconnectButton");
            WaitFor(() => Find<ScanningPanelView>().gameObject.activeSelf);
            // For C0FFEE123456 the panel is ready once its firmware line shows, and its first line
            // then says that all dives are downloaded.
            Run("call DiscoveredDeviceComponent@C0FFEE123456 OnPointerClick");
            WaitFor(() => Show("AOBTConnectedPanelView").Any(line => line.StartsWith("  Current FW: ")));
            Assert.Equal("  All dives have been downloaded.", Show("AOBTConnectedPanelView")[0]);
            Run("quit");
        }

        /// <summary>The mobile tabs (A4, A6, A8, A19) after the start-up download of the bonded
        /// computer's dives, read with show: the list in the sort setting's order and units, updated
        /// on an edit in the details screen; each tab shows its window only.</summary>
        [Fact]
        public void MobileTabsOpenTheirWindowsAndMoreOpensSettingsAndAbout()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_BLUETOOTH_DEVICES", Path.Combine(AppContext.BaseDirectory, "BluetoothDevices.csv"));
            // With the sort setting None before the start, the dives are listed as #3,#2,#1.
            Settings.sortSetting = Settings.SORT_SETTINGS.None;
            Start(true);
            // Joins the trimmed list lines that start with a dive number, for example "#3,#2,#1".
            string Dives() => string.Join(",", Show("DiveListPanelController").Where(l => l.StartsWith("  #")).Select(l => l.Trim()));
            var navigation = Find<HomeNavigationControllerAOBT>();
            var more = navigation.MoreWindowController;
            var settings = navigation.SettingsWindow;
            var about = Find<AboutWindow>();
            var diveList = Find<DiveListPanelController>();
            WaitFor(() => Dives() == "#3,#2,#1");
            Assert.False(settings.gameObject.activeSelf);
            Assert.Empty(Show("MobileDetailsController"));
            // The filter dialog takes answer 3 and then ok, which reorders the list to #2,#1,#3.
            Run("call DiveListPanelController OnFilterButtonClicked", "answer 3", "answer ok");
            Assert.Equal("#2,#1,#3", Dives());
            // Opening #2 fills the details screen. An edit of its site through the input panel
            // shows in the list once the list has refreshed.
            Run("call DiveListItemView@#2 Button");
            Assert.Equal("  Dive #2", Show("MobileDetailsController")[0]);
            Run("call InputFieldData@Site OnSelect", "type UserInputFieldPanel InputField Shark Reef", "call UserInputFieldPanel OkButton");
            WaitFor(() => Show("DiveListPanelController").Any(l => l.Contains("Shark Reef")));

            // Each tab hides the other tabs' windows, so their show output is empty. Stats counts
            // 3 of 3 dives.
            Run("call HomeNavigationControllerAOBT StatsButton");
            Assert.Empty(Show("DiveListPanelController").Concat(Show("MobileDetailsController")));
            Assert.Contains("  3 of 3", Show("StatsWindowController"));
            Run("call HomeNavigationControllerAOBT ConnectButton");
            Assert.Empty(Show("StatsWindowController"));
            // The connect tab lists Tordefen LE once scanning finds it.
            WaitFor(() => Show("ConnectPanelParentView").Contains("  Tordefen LE"));
            Run("call HomeNavigationControllerAOBT ProfileButton");
            Assert.True(navigation.mobileProfileWindow.LoginPanel.gameObject.activeSelf);
            Assert.Empty(Show("ScanningPanelView"));
            Run("call HomeNavigationControllerAOBT MoreButton");
            // More shows only the version line.
            Assert.Equal(new[] { "  Version: 1.0.0" }, Show("MoreWindowController"));

            // Back from Settings and Back from About each return to More.
            Run("call MoreWindowController@MoreWindowController SettingsButton");
            Assert.True(settings.gameObject.activeSelf);
            Run("call SettingsWindow BackButton");
            Assert.False(settings.gameObject.activeSelf);
            Assert.True(more.gameObject.activeSelf);

            Run("call AboutWindow Open");
            Assert.Contains("  Version: 1.0.0", Show("AboutWindow"));
            Run("call AboutWindow BackButton");
            Assert.False(about.gameObject.activeSelf);
            Assert.True(more.gameObject.activeSelf);

            // About is left open and Feet is chosen in Settings. Going to the dive list hides all
            // four windows and keeps the filtered order, with all three rows ending in ft; Metric
            // is then put back for later tests.
            Run("call AboutWindow Open", "call MoreWindowController@MoreWindowController SettingsButton", "call InputSelectionWidget@LengthUnit _button", "answer 1");
            Run("call HomeNavigationControllerAOBT DiveListButton");
            Assert.Empty(Show("MoreWindowController").Concat(Show("SettingsWindow")).Concat(Show("AboutWindow")).Concat(Show("StatsWindowController")));
            Assert.Equal("#2,#1,#3", Dives());
            Assert.Equal(3, Show("DiveListPanelController").Count(l => l.EndsWith(" ft")));
            Settings.LengthUnit = Settings.LengthUnits.Metric;
            Run("quit");
            Assert.True(FrameLoop.HasQuit);
        }
    }
}
