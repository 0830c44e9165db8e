using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.ViewState;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// The app's composition root, on the scene's root object: loads the settings, opens the active
    /// user's dive store, creates the shared state and hands it to the platform's UIInitialize
    /// (desktop, or mobile when Application.isMobilePlatform).
    /// </summary>
    public class AppInitializer : MonoBehaviour
    {
        private const string DATABASE_NAME = "TordefenDesktop.db";

        public ILocalCache LocalCache { get; private set; }
        public SelectionState SelectionState { get; private set; }
        public DiveLogStatisticsController StatisticsController { get; private set; }

        /// <summary>
        /// Settings load before any other component starts.
        /// </summary>
        private void Awake()
        {
            gameObject.AddComponent<SettingsWorkSpaceInitializer>();
            gameObject.AddComponent<RunnerBehaviour>();
        }

        private void Start()
        {
            var dataService = new DataService(AccountManager.Instance.GetCurrentDataPath() + "/" + DATABASE_NAME);
            LocalCache = new LocalCacheToSyncableAdaptor(new TordefenCloudDataServiceSyncable(dataService));
            SelectionState = new SelectionState();
            StatisticsController = new DiveLogStatisticsController();

            if (Application.isMobilePlatform)
            {
                gameObject.AddComponent<MobileUIInitialize>().Initialize(LocalCache, SelectionState, StatisticsController, this);
            }
            else
            {
                gameObject.AddComponent<DesktopUIInitialize>().Initialize(LocalCache, SelectionState, StatisticsController, this);
            }
        }
    }
}
