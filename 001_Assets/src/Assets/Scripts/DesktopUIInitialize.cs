/*
 * Builds the desktop UI in one pass of Initialize. Every view and controller is first made through
 * UIObjects, then each detail controller is joined to its view and the children its views write
 * are named. Next the list, statistics, graph and detail controllers are initialized against the
 * caller's shared local cache and selection state, and all of them go into one dockable panel as
 * tabs keyed by the tab constants. The device communication platform, the file, connect, layout
 * and settings menus, the sync toast and the no-dives tips come last. The connect menu's callbacks
 * are bound to the device view controller, so the platform must be built before them.
 */
using System.Linq;
using Assets.Scripts.Autocomplete.Controller.Desktop;
using Assets.Scripts.DeviceCommunication;
using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.DiveLogStatistics.Desktop;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Export;
using Assets.Scripts.Persistence.DAN;
using Assets.Scripts.Profile;
using Assets.Scripts.Profile.Common;
using Assets.Scripts.UI;
using Assets.Scripts.Profile.Desktop;
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI.DeviceCommunication;
using Assets.Scripts.UI.DeviceCommunication.ConnectPanelParent;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel;
using Assets.Scripts.UI.GUI.CommonUI;
using Assets.Scripts.UI.GUI.CommonUI.SettingsSelection;
using Assets.Scripts.UI.GUI.Desktop;
using Assets.Scripts.UI.GUI.Desktop.HeaderMenu;
using Assets.Scripts.UI.GUI.Desktop.Panels.Computer;
using Assets.Scripts.UI.GUI.Desktop.Panels.DiveGraph;
using Assets.Scripts.UI.GUI.Desktop.Panels.Environment;
using Assets.Scripts.UI.GUI.Desktop.Panels.Gases;
using Assets.Scripts.UI.GUI.Desktop.Panels.Gear;
using Assets.Scripts.UI.GUI.Desktop.Panels.Problems;
using Assets.Scripts.UI.GUI.Desktop.Panels.Summary;
using Assets.Scripts.UI.GUI.Table;
using Assets.Scripts.UI.ViewState;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    /// <summary>
    /// Builds the desktop UI: the dive list, the detail panels, the graph and the statistics as
    /// tabs of the dockable panels (laid out as saved), the header menu with its File, Layout,
    /// Connect, Profile and Settings menus, the device communication view, the sync toast and the
    /// no-dives tips; returns the header's profile view.
    /// </summary>
    public class DesktopUIInitialize : MonoBehaviour, UIInitialize
    {
        /// <summary>
        /// The tabs of the dockable panels, by the ids the layout files name.
        /// </summary>
        public const string DiveListTab = "DiveList";
        public const string StatisticsTab = "Statistics";
        public const string DiveGraphTab = "DiveGraph";
        public const string SummaryTab = "Summary";
        public const string EnvironmentTab = "Environment";
        public const string GasesTab = "Gases";
        public const string GearTab = "Gear";
        public const string ProblemsTab = "Problems";
        public const string ComputerTab = "Computer";

        /// <summary>
        /// Each field is handed by ref to UIObjects.Create at the start of Initialize, and the rest
        /// of Initialize uses them without null checks, so none may be read before that step.
        /// </summary>
        private DynamicPanelView _dynamicPanelView;
        private HeaderMenu _headerMenu;
        private DesktopFileMenuController _fileMenuController;
        private DesktopDiveList _diveList;
        private FilterDivesByText _filter;
        private DesktopDiveLogStatisticsView _statisticsView;
        private DiveGraphPanelController _diveGraphPanelController;
        private DiveSummaryPanelController _summaryPanelController;
        private EnvironmentPanelController _environmentPanelController;
        private GasesPanelController _gasesPanelController;
        private GearPanelController _gearPanelController;
        private ProblemsPanelController _problemsPanelController;
        private ComputerPanelController _computerPanelController;
        private DesktopProfileView _profileView;
        private DropdownMenuView _layoutMenuView;
        private DropdownMenuView _connectMenuView;
        private DropdownMenuView _settingsMenuView;
        private ConnectedPanelView _connectedPanelView;
        private AOBTConnectedPanelView _aobtConnectedPanelView;
        private AOBTConnectedDebugPanelView _aobtConnectedDebugPanelView;
        private ScanningPanelView _scanningPanelView;
        private ConnectPanelParentView _connectPanelParentView;
        private ToastStatusController _toastStatusController;
        private NoDivesTipsUI _noDivesTips;

        /// <summary>
        /// Held so OnDestroy can shut it down; it stays null until Initialize has run.
        /// </summary>
        private DeviceCommunicationPlatform _deviceCommunicationPlatform;

        /// <summary>
        /// Set in Initialize from the device platform; the connect menu's open and close callbacks
        /// are bound to this instance.
        /// </summary>
        public DeviceCommunicationViewController DeviceCommunicationViewController { get; private set; }

        /// <summary>
        /// The composition root's sync thread, which the sync toast is given; set before Initialize.
        /// </summary>
        public SyncThreadController SyncThreadController { get; set; }

        /// <summary>
        /// localCache and selectionState are the shared state every list, graph, statistics and
        /// detail controller is initialized with; coroutineRunner goes only to the file menu,
        /// profileController only to the no-dives tips, and the caller's statsController is bound
        /// here to this desktop statistics view.
        /// </summary>
        public IProfileView Initialize(ILocalCache localCache, UserProfiles userProfiles, SelectionState selectionState,
            DiveLogStatisticsController statsController, ProfileController profileController, MonoBehaviour coroutineRunner)
        {
            UIObjects.Create(ref _diveList);
            UIObjects.Create(ref _filter);
            UIObjects.Create(ref _statisticsView);
            UIObjects.Create(ref _diveGraphPanelController);
            UIObjects.Create(ref _summaryPanelController);
            UIObjects.Create(ref _environmentPanelController);
            UIObjects.Create(ref _gasesPanelController);
            UIObjects.Create(ref _gearPanelController);
            UIObjects.Create(ref _problemsPanelController);
            UIObjects.Create(ref _computerPanelController);
            UIObjects.Create(ref _profileView);
            UIObjects.Create(ref _connectedPanelView);
            UIObjects.Create(ref _aobtConnectedPanelView);
            UIObjects.Create(ref _aobtConnectedDebugPanelView);
            UIObjects.Create(ref _scanningPanelView);
            UIObjects.Create(ref _connectPanelParentView);
            UIObjects.Create(ref _toastStatusController);
            UIObjects.Create(ref _noDivesTips);
            UIObjects.Create(ref _dynamicPanelView);
            UIObjects.Create(ref _headerMenu);
            UIObjects.Create(ref _fileMenuController);
            // The three DropdownMenuView fields share one type, so each is created with its own
            // object name.
            UIObjects.Create(ref _layoutMenuView, "LayoutMenu");
            UIObjects.Create(ref _connectMenuView, "ConnectMenu");
            UIObjects.Create(ref _settingsMenuView, "SettingsMenu");
            // Each detail panel's controller shows its dive in the view beside it.
            UIObjects.Join(ref _diveGraphPanelController.DiveGraphView, _diveGraphPanelController);
            UIObjects.Join(ref _summaryPanelController.DiveSummaryPanelView, _summaryPanelController);
            UIObjects.Join(ref _environmentPanelController.EnvironmentPanelView, _environmentPanelController);
            UIObjects.Join(ref _gasesPanelController.GasesPanelView, _gasesPanelController);
            UIObjects.Join(ref _gearPanelController.GearPanelView, _gearPanelController);
            UIObjects.Join(ref _problemsPanelController.ProblemsPanelView, _problemsPanelController);
            UIObjects.Join(ref _computerPanelController.ComputerPanelView, _computerPanelController);
            // The graph's header, the detail panels, the account forms and the sync line hold the
            // texts, fields and dropdowns they write.
            UIObjects.Children(_diveGraphPanelController.DiveGraphView, "DiveNumberHeader", "DateHeader", "TimeHeader",
                "MaxDepthHeader", "ModelHeader", "LengthHeader");
            UIObjects.Children(_summaryPanelController.DiveSummaryPanelView, "MaxDepthText", "AvgDepthText", "DiveLengthText",
                "SurfaceIntervalText", "ChangeDiveDateText", "ChangeDiveTimeText", "DiveNumberInputField", "LocationInputField",
                "SiteInputField", "BuddyInputField", "NotesInputField");
            UIObjects.Children(_environmentPanelController.EnvironmentPanelView, "EnvInfoLabelsText", "EnvInfoValuesText",
                "WeatherDropdown", "PlatformDropdown", "EnvironmentDropdown", "ConditionsDropdown", "AirTempInputField",
                "VisibilityInputField", "EnvironmentNotesInputField");
            UIObjects.Children(_gasesPanelController.GasesPanelView, "OcGasInfoLabelsText", "OcGasInfoValuesText", "CcGasInfoLabelsText",
                "CcGasInfoValuesText", "AverageSacT1Text", "AverageSacT2Text", "Tank1PressureStartInputField", "Tank1PressureStartUnitsText",
                "Tank1PressureEndInputField", "Tank1PressureEndUnitsText", "Tank2PressureStartInputField", "Tank2PressureStartUnitsText",
                "Tank2PressureEndInputField", "Tank2PressureEndUnitsText", "GasNotesInputField");
            UIObjects.Children(_gearPanelController.GearPanelView, "DressDropdown", "ApparatusDropDown", "TankSizeInputField",
                "WeightInputField", "GearNotesInputField");
            UIObjects.Children(_problemsPanelController.ProblemsPanelView, "ThermalComfortDropdown", "WorkloadDropdown", "ProblemsDropdown",
                "EquipmentMalfunctionsDropdown", "AnySymptomsDropdown", "ExposureToAltitudeDropdown", "IssueNotesInputField");
            UIObjects.Children(_computerPanelController.ComputerPanelView, "CompInfoGroup1LabelsDesktopText", "CompInfoGroup1ValuesText",
                "CompInfoGroup2LabelsDesktopText", "CompInfoGroup2ValuesText");
            // The account forms are reached through the profile menu, so the profile view has to
            // be created before this line.
            var profileMenu = _profileView.DesktopProfileMenuController;
            AccountFormChildren(profileMenu.LoginPanel, profileMenu.SessionExpiredPanelController);
            UIObjects.Children(profileMenu.LoggedInProfilePanel, "UsernameText");
            // Children returns the objects it names, so its first entry, the sync status
            // controller, is used in turn to name that controller's last-sync text.
            UIObjects.Children(UIObjects.Children(_profileView, "_syncStatusViewController")[0], "LastTimeSyncText");
            // The table's selectable sits on the table, so a click on the table gives it the focus.
            _diveList.TableSelectableCallbackComponent = _diveList.Table.gameObject.AddComponent<SelectableCallbackComponent>();
            // The dive list's column object carries its column set, as its saved content would.
            if (_diveList.ColumnComponentGameObject.GetComponent<DesktopDiveList.IColumnComponent>() == null)
            {
                // Added only when no IColumnComponent is present, so a column set already on the
                // object is kept and not doubled.
                _diveList.ColumnComponentGameObject.AddComponent<DiveListColumnComponent>();
            }
            _diveList.Initialize(localCache, selectionState);
            // The filter box above the list filters as its edit ends.
            _filter.FilterInputField.onEndEdit.AddListener(text => _filter.OnFilterChanged());
            // statsController comes from the caller; here it is bound to this desktop view and the
            // desktop row factory.
            statsController.Initialize(_statisticsView, new DesktopStatisticRowsFactory(), localCache, selectionState);
            _diveGraphPanelController.Initialize(localCache, selectionState);
            // One autocomplete controller over the local cache is shared by the summary,
            // environment and gear panels; the graph, gases, problems and computer panels get
            // none.
            var autoCompleteController = new DesktopAutoCompleteController(localCache);
            _summaryPanelController.Initialize(localCache, selectionState, autoCompleteController);
            _environmentPanelController.Initialize(localCache, selectionState, autoCompleteController);
            _gasesPanelController.Initialize(localCache, selectionState);
            _gearPanelController.Initialize(localCache, selectionState, autoCompleteController);
            _problemsPanelController.Initialize(localCache, selectionState);
            _computerPanelController.Initialize(localCache, selectionState);

            // The panels start as one; DynamicPanelView then lays them out as saved.
            var panel = _dynamicPanelView.canvas.AddPanel();
            panel.AddTab(DiveListTab, (RectTransform)_diveList.transform);
            panel.AddTab(StatisticsTab, (RectTransform)_statisticsView.transform);
            panel.AddTab(DiveGraphTab, (RectTransform)_diveGraphPanelController.transform);
            panel.AddTab(SummaryTab, (RectTransform)_summaryPanelController.transform);
            panel.AddTab(EnvironmentTab, (RectTransform)_environmentPanelController.transform);
            panel.AddTab(GasesTab, (RectTransform)_gasesPanelController.transform);
            panel.AddTab(GearTab, (RectTransform)_gearPanelController.transform);
            panel.AddTab(ProblemsTab, (RectTransform)_problemsPanelController.transform);
            panel.AddTab(ComputerTab, (RectTransform)_computerPanelController.transform);

            // The device platform also reads the local cache; the view controller it creates
            // drives the connected, AOBT, AOBT debug, scanning and connect-parent views.
            _deviceCommunicationPlatform = new DeviceCommunicationPlatform(localCache);
            DeviceCommunicationViewController = _deviceCommunicationPlatform.CreateViewController(_connectedPanelView,
                _aobtConnectedPanelView, _aobtConnectedDebugPanelView, _scanningPanelView, _connectPanelParentView, localCache);

            // The file menu's print button is greyed and relabelled while no dive is selected.
            if (!_fileMenuController.PrintSelectedDiveLogsToPdfButton)
            {
                var print = new GameObject("PrintSelectedDiveLogsToPdfButton");
                // Kept inactive while its components are added, so all of them are present before
                // any of them wakes; it is activated only after it is parented under the file
                // menu.
                print.SetActive(false);
                _fileMenuController.PrintSelectedDiveLogsToPdfButton = print.AddComponent<Button>();
                print.AddComponent<Text>().text = "Print Selected Dives";
                print.AddComponent<DisableIfNoDivesSelected>();
                // The disabled label is the file menu's own NO_DIVES_SELECTED constant, so both
                // show the same wording.
                print.AddComponent<ReLabelIfNoDivesSelected>().DisabledText = DesktopFileMenuController.NO_DIVES_SELECTED;
                print.transform.SetParent(_fileMenuController.transform, false);
                print.SetActive(true);
            }
            // The file menu gets the event processor singleton and a new instance of each of the
            // four exporters.
            _fileMenuController.Initialize(coroutineRunner, localCache, EventProcessor.instance, new CSVExporter(), new UDDFExporter(),
                new BriviNorExporter(), new DL7Exporter(), userProfiles);
            // Bound as method groups on the view controller, which would throw if the controller
            // were null; this is why the device platform is built above.
            _connectMenuView.OnOpen = DeviceCommunicationViewController.Open;
            _connectMenuView.OnClose = DeviceCommunicationViewController.Close;
            // The header's Layout, Connect and Settings buttons open the dropdowns on these objects.
            _headerMenu.LayoutObject = _layoutMenuView.gameObject;
            _headerMenu.ConnectObject = _connectMenuView.gameObject;
            _headerMenu.SettingsObject = _settingsMenuView.gameObject;
            // The header menu is initialized only after its Layout, Connect and Settings objects
            // are assigned.
            _headerMenu.Initialize(_fileMenuController, _profileView.DesktopProfileMenuController);

            // The settings items are built under the settings dropdown's object; BuildSettingsMenu
            // is static and needs nothing else.
            BuildSettingsMenu(_settingsMenuView.gameObject);
            _toastStatusController.Init(SyncThreadController);
            _noDivesTips.Initialize(localCache, userProfiles, selectionState, profileController);
            return _profileView;
        }

        /// <summary>
        /// The sign-in, register, recover and session-expired forms hold the feedback text each writes.
        /// </summary>
        internal static void AccountFormChildren(LoginPanelController loginPanel, SessionExpiredPanelController sessionExpiredPanel)
        {
            UIObjects.Children(loginPanel, "FeedbackTextForUser");
            // The register and recover forms hang off the login panel controller; the
            // session-expired form is passed separately because it comes from the profile menu,
            // not from the login panel.
            UIObjects.Children(loginPanel.RegisterPanelController, "FeedbackTextForUser");
            UIObjects.Children(loginPanel.RecoverPasswordPanelController, "FeedbackTextForUser");
            UIObjects.Children(sessionExpiredPanel, "FeedbackTextForUser");
        }

        /// <summary>
        /// One setting item per SettingsConstIds id, each named by its Settings property: its title
        /// and value, and a list of the choices that opens when it is clicked.
        /// </summary>
        internal static void BuildSettingsMenu(GameObject menu)
        {
            // StringInList gives the ids declared on SettingsConstIds, and None is filtered out,
            // so a constants class with None and three other ids yields three items.
            var ids = new StringInList(typeof(SettingsConstIds)).List.Where(id => id != SettingsConstIds.None);
            foreach (var id in ids)
            {
                // Made inactive so the id is in place before Awake, as the engine loads it.
                var item = new GameObject(id);
                item.SetActive(false);
                var property = item.AddComponent<SettingPropertyMaster>();
                // JsonUtility fills the serialized _propertyId field by name, so the id ends up in
                // place just as it would in a saved item.
                JsonUtility.FromJsonOverwrite("{\"_propertyId\":\"" + id + "\"}", property);
                item.AddComponent<PromptWidgetMaterialUiIntSelection>();
                // The widget's _label and _textState children are named for it, as with the panels
                // above.
                UIObjects.Children(item.AddComponent<InputSelectionWidget>(), "_label", "_textState");
                // Parented with worldPositionStays false so the item takes the menu's layout, then
                // activated so Awake runs with its id already set.
                item.transform.SetParent(menu.transform, false);
                item.SetActive(true);
            }
        }

        /// <summary>
        /// Ends the device layer's console with the UI (when the app quits).
        /// </summary>
        private void OnDestroy()
        {
            // Null-conditional, as the component can be destroyed without Initialize ever having
            // run.
            _deviceCommunicationPlatform?.Shutdown();
        }
    }
}
