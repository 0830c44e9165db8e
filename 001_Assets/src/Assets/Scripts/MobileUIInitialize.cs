using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.DiveLogStatistics.Mobile;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.UI.GUI.Mobile;
using Assets.Scripts.UI.ViewState;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// Builds the mobile UI: the statistics window, More, with Settings and About behind it.
    /// </summary>
    public class MobileUIInitialize : MonoBehaviour
    {
        [SerializeField] private MobileDiveLogStatisticsView _statisticsView;
        [SerializeField] private StatsWindowController _statsWindowController;
        [SerializeField] private MoreWindowController _moreWindowController;
        [SerializeField] private SettingsWindow _settingsWindow;
        [SerializeField] private AboutWindow _aboutWindow;

        public void Initialize(ILocalCache localCache, SelectionState selectionState,
            DiveLogStatisticsController statsController, MonoBehaviour coroutineRunner)
        {
            // The statistics card prefab carries its card view, as its saved content would.
            var cardPrefab = _statisticsView.StatsMobileRenderPrefabPackage.StatsCategoryPrefab;
            if (cardPrefab.GetComponent<StatCategoryView>() == null)
            {
                cardPrefab.AddComponent<StatCategoryView>();
            }
            statsController.Initialize(_statisticsView, new MobileStatisticRowsFactory(), localCache, selectionState);
            _statsWindowController.Initialize(statsController);

            _moreWindowController.Initialize(_settingsWindow);
            _settingsWindow.Initialize(_moreWindowController);
            _aboutWindow.Initialize(_moreWindowController);
            DesktopUIInitialize.BuildSettingsMenu(_settingsWindow.gameObject);
            _settingsWindow.Close();
            _aboutWindow.Close();
        }
    }
}
