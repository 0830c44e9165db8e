using System.Linq;
using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.DiveLogStatistics.Desktop;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.GUI.CommonUI.SettingsSelection;
using Assets.Scripts.UI.GUI.Desktop.HeaderMenu;
using Assets.Scripts.UI.GUI.Desktop.Panels.DiveGraph;
using Assets.Scripts.UI.ViewState;
using DynamicPanels;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Builds the desktop UI: the dockable panels and their layout, the statistics, and the
    /// header's Layout and Settings menus.
    /// </summary>
    public class DesktopUIInitialize : MonoBehaviour
    {
        /// <summary>
        /// The tabs of the dockable panels, by the ids the layout files name.
        /// </summary>
        public const string DiveListTab = "DiveList";
        public const string StatisticsTab = "Statistics";
        public const string DiveGraphTab = "DiveGraph";

        [SerializeField] private DynamicPanelView _dynamicPanelView;
        [SerializeField] private DesktopDiveLogStatisticsView _statisticsView;
        [SerializeField] private DiveGraphPanelController _diveGraphPanelController;
        [SerializeField] private DropdownMenuView _layoutMenuView;
        [SerializeField] private DropdownMenuView _connectMenuView;
        [SerializeField] private DropdownMenuView _settingsMenuView;

        public void Initialize(ILocalCache localCache, SelectionState selectionState,
            DiveLogStatisticsController statsController, MonoBehaviour coroutineRunner)
        {
            statsController.Initialize(_statisticsView, new DesktopStatisticRowsFactory(), localCache, selectionState);
            _diveGraphPanelController.Initialize(localCache, selectionState);

            // The panels start as one; DynamicPanelView then lays them out as saved.
            var panel = _dynamicPanelView.canvas.AddPanel();
            panel.AddTab(DiveListTab, (RectTransform)new GameObject(DiveListTab).transform);
            panel.AddTab(StatisticsTab, (RectTransform)_statisticsView.transform);
            panel.AddTab(DiveGraphTab, (RectTransform)_diveGraphPanelController.transform);

            BuildSettingsMenu(_settingsMenuView.gameObject);
        }

        /// <summary>
        /// One setting item per SettingsConstIds id, each named by its Settings property: its title
        /// and value, and a list of the choices that opens when it is clicked.
        /// </summary>
        internal static void BuildSettingsMenu(GameObject menu)
        {
            var ids = new StringInList(typeof(SettingsConstIds)).List.Where(id => id != SettingsConstIds.None);
            foreach (var id in ids)
            {
                // Made inactive so the id is in place before Awake, as the engine loads it.
                var item = new GameObject(id);
                item.SetActive(false);
                var property = item.AddComponent<SettingPropertyMaster>();
                JsonUtility.FromJsonOverwrite("{\"_propertyId\":\"" + id + "\"}", property);
                item.AddComponent<PromptWidgetMaterialUiIntSelection>();
                item.AddComponent<InputSelectionWidget>();
                item.transform.SetParent(menu.transform, false);
                item.SetActive(true);
            }
        }
    }
}
