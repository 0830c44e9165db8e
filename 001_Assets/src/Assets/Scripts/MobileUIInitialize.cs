using Assets.Scripts.DeviceCommunication;
using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.DiveLogStatistics.Mobile;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Profile;
using Assets.Scripts.Profile.Mobile;
using System.Linq;
using Assets.Scripts.UI.DeviceCommunication;
using Assets.Scripts.UI.DiveDetails;
using Assets.Scripts.UI.DeviceCommunication.ConnectPanelParent;
using Assets.Scripts.UI.DeviceCommunication.ScanningPanel;
using Assets.Scripts.UI.GUI.Mobile;
using Assets.Scripts.UI.ViewState;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts
{
    /// <summary>
    /// Builds the mobile UI: the bottom tabs (dive list, statistics, connect, profile, More) with
    /// Settings and About behind More; returns the header's profile view.
    /// </summary>
    public class MobileUIInitialize : MonoBehaviour, UIInitialize
    {
        private const int TabCount = 5;

        private HomeNavigationControllerAOBT _navigation;
        private DiveListPanelController _diveListPanelController;
        private MobileDiveLogStatisticsView _statisticsView;
        private AboutWindow _aboutWindow;
        private MobileProfileView _profileView;
        private ConnectedPanelView _connectedPanelView;
        private AOBTConnectedPanelView _aobtConnectedPanelView;
        private AOBTConnectedDebugPanelView _aobtConnectedDebugPanelView;
        private ScanningPanelView _scanningPanelView;
        private ConnectPanelParentView _connectPanelParentView;

        private DeviceCommunicationPlatform _deviceCommunicationPlatform;

        public DeviceCommunicationViewController DeviceCommunicationViewController { get; private set; }

        public IProfileView Initialize(ILocalCache localCache, UserProfiles userProfiles, SelectionState selectionState,
            DiveLogStatisticsController statsController, ProfileController profileController, MonoBehaviour coroutineRunner)
        {
            UIObjects.Create(ref _navigation);
            UIObjects.Create(ref _diveListPanelController);
            UIObjects.Create(ref _statisticsView);
            UIObjects.Create(ref _aboutWindow);
            UIObjects.Create(ref _profileView);
            UIObjects.Create(ref _connectedPanelView);
            UIObjects.Create(ref _aobtConnectedPanelView);
            UIObjects.Create(ref _aobtConnectedDebugPanelView);
            UIObjects.Create(ref _scanningPanelView);
            UIObjects.Create(ref _connectPanelParentView);
            // The windows as the scene nests them: More, Settings, Stats and the details screen
            // under the navigation, About in More, the statistics cards in the Stats window, the
            // list in the Dives window with its viewport as high as the screen.
            UIObjects.Children(_navigation, nameof(MoreWindowController), nameof(SettingsWindow), nameof(StatsWindowController));
            UIObjects.Children(_navigation.MoreWindowController, "VersionText");
            UIObjects.Children(_aboutWindow, "VersionText");
            _aboutWindow.transform.SetParent(_navigation.MoreWindowController.transform, false);
            _statisticsView.transform.SetParent(_navigation.StatsWindowController.transform, false);
            UIObjects.Children(_statisticsView, nameof(StatsMobileRenderPrefabPackage));
            UIObjects.Children(_statisticsView.StatsMobileRenderPrefabPackage, "StatsCategoryParent");
            UIObjects.Children(_diveListPanelController, nameof(MobileDiveList), nameof(DiveListPanelController.DetailsController));
            _diveListPanelController.DetailsController.transform.SetParent(_navigation.transform, false);
            _navigation.DiveDetailsWindow = _diveListPanelController.DetailsController.gameObject;
            UIObjects.Children(_diveListPanelController.MobileDiveList, nameof(ScrollRect));
            var scroll = _diveListPanelController.MobileDiveList.ScrollRect;
            scroll.viewport = Child<RectTransform>(scroll.gameObject, "Viewport");
            scroll.viewport.sizeDelta = new Vector2(Screen.width, Screen.height);
            scroll.content = Child<RectTransform>(scroll.viewport.gameObject, "Content");
            // One profile menu behind both the profile tab and the header.
            _profileView.mobileProfileMenuController = _navigation.mobileProfileWindow;
            // Its forms, signed-in panel with its sync line, and the header hold what they write.
            var profileMenu = _navigation.mobileProfileWindow;
            DesktopUIInitialize.AccountFormChildren(profileMenu.LoginPanel, profileMenu.SessionExpiredPanelController);
            UIObjects.Children(UIObjects.Children(profileMenu.LoggedInProfilePanel, "UsernameText", "_syncStatusViewController")[1],
                "LastTimeSyncText");
            UIObjects.Children(_profileView, "UsernameText");
            // The tab bar's five icons and labels, in tab order.
            if (_navigation.BottomIconButtons.Length == 0)
            {
                _navigation.BottomIconButtons = new MaterialButton[TabCount];
                _navigation.BottomIconTexts = new Text[TabCount];
                for (var i = 0; i < TabCount; i++)
                {
                    var tab = new GameObject("Tab" + i);
                    tab.transform.SetParent(_navigation.transform, false);
                    _navigation.BottomIconButtons[i] = tab.AddComponent<MaterialButton>();
                    _navigation.BottomIconTexts[i] = new GameObject("Label").AddComponent<Text>();
                    _navigation.BottomIconTexts[i].transform.SetParent(tab.transform, false);
                }
            }
            // The statistics card prefab carries its card view with its own texts, arrows and
            // title button, as its saved content would, so each pooled card has its own.
            var cardPrefab = _statisticsView.StatsMobileRenderPrefabPackage.StatsCategoryPrefab;
            if (cardPrefab.GetComponent<StatCategoryView>() == null)
            {
                var card = cardPrefab.AddComponent<StatCategoryView>();
                card.CategoryTitleText = Child<Text>(cardPrefab, "CategoryTitleText");
                card.LabelText = Child<Text>(cardPrefab, "LabelText");
                card.ValueText = Child<Text>(cardPrefab, "ValueText");
                card.NumOfDivesSelectedText = Child<Text>(cardPrefab, "NumOfDivesSelectedText");
                card.DownArrow = Child<Image>(cardPrefab, "DownArrow").gameObject;
                card.UpArrow = Child<Image>(cardPrefab, "UpArrow").gameObject;
                card.CategoryTitleButton = Child<Button>(cardPrefab, "CategoryTitleButton");
                card.CategoryBodyLayoutElement = Child<LayoutElement>(cardPrefab, "CategoryBody");
            }

            // The dive list's row template: a button with its texts as children, as its prefab.
            var row = _diveListPanelController.MobileDiveList.DiveListItemGameObjectTemplate;
            if (row.GetComponent<DiveListItemView>() == null)
            {
                var rowView = row.AddComponent<DiveListItemView>();
                rowView.Button = row.AddComponent<Button>();
                rowView.DiveNumberText = Child<Text>(row, "DiveNumberText");
                rowView.TopLeftText = Child<Text>(row, "TopLeftText");
                rowView.TopRightText = Child<Text>(row, "TopRightText");
                rowView.BottomLeftText = Child<Text>(row, "BottomLeftText");
                rowView.BottomRightText = Child<Text>(row, "BottomRightText");
                row.SetActive(false);
            }

            // The dive details screen's header, which the scene gives it.
            var details = _diveListPanelController.DetailsController;
            if (!details.HeaderObject)
            {
                details.HeaderObject = new GameObject("DiveDetailsHeader");
                details.HeaderObject.transform.SetParent(details.transform, false);
            }
            // Its header, info texts and dropdowns, as the screen holds them.
            UIObjects.Children(details, "DiveInfoTitleHeader", "DiveInfoLabelsText", "DiveInfoValuesText", "TempInfoLabelsText",
                "TempInfoValuesText", "WeatherDropdown", "PlatformDropdown", "EnvironmentDropdown", "ConditionsDropdown",
                "OCGasInfoLabelsText", "OCGasInfoValuesText", "CCGasInfoLabelsText", "CCGasInfoValuesText", "DressDropdown",
                "ApparatusDropdown", "ThermalComfortDropdown", "WorkloadDropdown", "ProblemsDropdown", "EquipmentMalfunctionsDropdown",
                "AnySymptomsDropdown", "ExposureToAltitudeOptionsDropdown", "ComputerInfoLabelsText1", "ComputerInfoValuesText1",
                "ComputerInfoLabelsText2", "ComputerInfoValuesText2");
            SetUpDetailFields(details);
            _diveListPanelController.Initialize(localCache, selectionState);
            statsController.Initialize(_statisticsView, new MobileStatisticRowsFactory(), localCache, selectionState);

            _deviceCommunicationPlatform = new DeviceCommunicationPlatform(localCache);
            DeviceCommunicationViewController = _deviceCommunicationPlatform.CreateViewController(_connectedPanelView,
                _aobtConnectedPanelView, _aobtConnectedDebugPanelView, _scanningPanelView, _connectPanelParentView, localCache);

            _navigation.Initialize(_diveListPanelController, statsController, DeviceCommunicationViewController);
            // The delete button deletes from the app's store.
            _navigation.DeleteDiveButton.Initialize(_navigation.OpenDiveListWindow, localCache);
            _aboutWindow.Initialize(_navigation.MoreWindowController);
            DesktopUIInitialize.BuildSettingsMenu(_navigation.SettingsWindow.gameObject);
            _navigation.OpenDiveListWindow();
            _navigation.SettingsWindow.Close();
            _aboutWindow.Close();
            return _profileView;
        }

        /// <summary>
        /// The detail fields as the scene sets them up: each field's id (its member's name), title
        /// and editor (notes multi-line, site, location, buddy and visibility single-line, the rest
        /// numbers edited in place); a tank field is its own input field, showing its text, with its
        /// units beside it.
        /// </summary>
        private static void SetUpDetailFields(MobileDetailsController details)
        {
            var tankFields = new[]
            {
                details.Tank1PressureStart_InputFieldData, details.Tank1PressureEnd_InputFieldData, details.Tank1AverageSac_InputFieldData,
                details.Tank2PressureStart_InputFieldData, details.Tank2PressureEnd_InputFieldData, details.Tank2AverageSac_InputFieldData
            };
            foreach (var member in typeof(MobileDetailsController).GetFields().Where(f => f.FieldType == typeof(InputFieldData)))
            {
                var field = (InputFieldData)member.GetValue(details);
                if (!string.IsNullOrEmpty(field.FieldName) && field.FieldName != DiveLogDetailFieldIds.None) continue;
                var id = member.Name.Replace("_InputFieldData", "").Replace("InputFieldData", "").Replace("InputField", "");
                var isTank = tankFields.Contains(field);
                if (isTank)
                {
                    field = new GameObject(id).AddComponent<InputFieldData>();
                    field.transform.SetParent(details.transform, false);
                    field.InputField = field.gameObject.AddComponent<InputField>();
                    field.InputField.textComponent = Child<Text>(field.gameObject, "Text");
                    Child<Text>(field.gameObject, "Units");
                    field.gameObject.AddComponent<MaterialInputField>();
                    member.SetValue(details, field);
                }
                field.FieldName = (string)typeof(DiveLogDetailFieldIds).GetField(id).GetValue(null);
                field.Title = (string)typeof(DiveLogDetailElementTitle).GetField(id).GetValue(null);
                field.ElementFieldType = id.EndsWith("Notes") ? ElementFieldType.TextArea
                    : id == nameof(DiveLogDetailFieldIds.Site) || id == nameof(DiveLogDetailFieldIds.Location) ||
                      id == nameof(DiveLogDetailFieldIds.Buddy) || id == nameof(DiveLogDetailFieldIds.Visibility) ? ElementFieldType.InputField
                    : ElementFieldType.Number;
            }
        }

        private static T Child<T>(GameObject parent, string name) where T : Component
        {
            var child = new GameObject(name).AddComponent<T>();
            child.transform.SetParent(parent.transform, false);
            return child;
        }

        /// <summary>
        /// Ends the device layer's console with the UI (when the app quits).
        /// </summary>
        private void OnDestroy()
        {
            _deviceCommunicationPlatform?.Shutdown();
        }
    }
}
