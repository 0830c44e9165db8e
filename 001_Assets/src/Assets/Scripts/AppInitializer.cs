using Assets.Scripts.Cloud;
using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.Profile;
using Assets.Scripts.Sync;
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI.ViewState;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// The app's composition root, on the scene's root object: loads the settings, creates the
    /// profiles (with the guest), opens the active user's dive store, creates the shared state and
    /// the profile controller with its cloud, sign-in and sync collaborators, hands them to the platform's
    /// UIInitialize (desktop, or mobile when Application.isMobilePlatform) and makes the last user
    /// active.
    /// </summary>
    public class AppInitializer : MonoBehaviour
    {
        private const string DATABASE_NAME = "TordefenDesktop.db";

        public ILocalCache LocalCache { get; private set; }
        public SelectionState SelectionState { get; private set; }
        public DiveLogStatisticsController StatisticsController { get; private set; }
        public UserProfiles UserProfiles { get; private set; }
        public ProfileController ProfileController { get; private set; }

        private AutoSyncWatchDog _autoSyncWatchDog;

        /// <summary>
        /// Settings load before any other component starts.
        /// </summary>
        private void Awake()
        {
            gameObject.AddComponent<SettingsWorkSpaceInitializer>();
            gameObject.AddComponent<RunnerBehaviour>();
            // Runs on the main thread what the device layer and the file menu hand over from others.
            gameObject.AddComponent<EventProcessor>();
        }

        private void Start()
        {
            UserProfiles = new UserProfiles();
            UserProfiles.Initialize();
            // A saved user without a profile folder is replaced by the guest before a folder is made.
            UserProfiles.SetActiveProfile(UserProfiles.GetLastActiveUser());
            var dataService = new DataService(AccountManager.Instance.GetCurrentDataPath() + "/" + DATABASE_NAME);
            LocalCache = new LocalCacheToSyncableAdaptor(new TordefenCloudDataServiceSyncable(dataService));
            SelectionState = new SelectionState();
            StatisticsController = new DiveLogStatisticsController();

            var cloudService = new CloudService();
            var lambdAuthLogin = new LambdAuthLogin();
            var syncThreadController = new SyncThreadController(cloudService, LocalCache);
            var syncController = new SyncController(syncThreadController, LocalCache, cloudService);
            ProfileController = new ProfileController();

            UIInitialize ui;
            if (Application.isMobilePlatform)
            {
                ui = gameObject.AddComponent<MobileUIInitialize>();
            }
            else
            {
                // The desktop's sync toast follows the sync thread.
                var desktop = gameObject.AddComponent<DesktopUIInitialize>();
                desktop.SyncThreadController = syncThreadController;
                ui = desktop;
            }
            var profileView = ui.Initialize(LocalCache, UserProfiles, SelectionState, StatisticsController, ProfileController, this);

            ProfileController.Initialize(cloudService, lambdAuthLogin, LocalCache, profileView, UserProfiles, SelectionState,
                syncController, syncThreadController);
            _autoSyncWatchDog = new AutoSyncWatchDog(ProfileController, syncController, syncThreadController, UserProfiles, LocalCache);
            ProfileController.DetermineActiveUser(
                profile => LogManager.Trace("Active profile: " + profile.Username),
                (code, reason) => LogManager.Trace("Active profile failed: " + code + " " + reason, LogManager.LOGLEVEL.ERROR));
        }

        /// <summary>
        /// Regaining the focus lets auto-sync reconnect its push channel.
        /// </summary>
        private void OnApplicationFocus(bool hasFocus)
        {
            _autoSyncWatchDog?.HasFocus(hasFocus);
        }

        /// <summary>
        /// Auto-sync's push channel closes with the app.
        /// </summary>
        private void OnApplicationQuit()
        {
            _autoSyncWatchDog?.Dispose();
        }
    }
}
