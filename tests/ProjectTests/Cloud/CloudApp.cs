using System;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using Assets.Scripts.Cloud;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Profile;
using Assets.Scripts.Profile.Common;
using Assets.Scripts.Profile.Desktop;
using Assets.Scripts.Sync;
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI.ViewState;
using MaterialUI;
using UnityEngine;

namespace ProjectTests.Cloud
{
    /// <summary>The cloud stand-in as its README start command runs it, on a free loopback port that
    /// TORDEFEN_CLOUD_URL then names.</summary>
    public sealed class CloudStandIn : IDisposable
    {
        private readonly ConsoleProcess _process;
        public readonly string Address;

        public CloudStandIn(params string[] args)
        {
            _process = new ConsoleProcess("stubs/Cloud", "TordefenCloud", ConsoleProcess.TempFolder(), new[] { "--port", "0" }.Concat(args).ToArray());
            Address = _process.WaitFor("listening on").Split(' ').Last();
            Environment.SetEnvironmentVariable(CloudService.SERVER_ADDRESS_VARIABLE, Address);
        }

        /// <summary>The last mail line the stand-in printed that contains the text.</summary>
        public string Mail(string text)
        {
            return _process.Lines.Last(line => line.Contains(text));
        }

        public int MailCount(string text)
        {
            return _process.Lines.Count(line => line.Contains(text));
        }

        /// <summary>Opens the verification link of the last mail to the user, as they would.</summary>
        public void Verify(string email)
        {
            using (var http = new HttpClient())
            {
                http.GetAsync(Mail("verification mail to " + email).Split(' ').Last()).Result.EnsureSuccessStatusCode();
            }
        }

        private bool _stopped;

        public void Dispose()
        {
            if (_stopped) return;
            _stopped = true;
            _process.Dispose();
            Environment.SetEnvironmentVariable(CloudService.SERVER_ADDRESS_VARIABLE, null);
        }
    }

    /// <summary>
    /// The app's account and sync parts as the composition root joins them (one device: its own
    /// persistentDataPath, PlayerPrefs and database folders), driven frame by frame.
    /// </summary>
    public sealed class CloudApp : IDisposable
    {
        public readonly UserProfiles UserProfiles = new UserProfiles();
        public readonly ILocalCache LocalCache;
        public readonly SyncThreadController SyncThread;
        public readonly SyncController Sync;
        public readonly ProfileController Profiles = new ProfileController();
        public readonly DesktopProfileView View;
        public readonly AutoSyncWatchDog WatchDog;

        public CloudApp(string folder, bool autoSync = false)
        {
            ClearStaticHandlers();
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", folder);
            FrameLoop.Reset();
            new GameObject("events").AddComponent<EventProcessor>();
            Settings.Initialize();
            Settings.IsAutoSyncEnabled = autoSync;
            UserProfiles.Initialize();
            var dataService = new DataService(ProfileDirectory.GetDataServicePathAndCreatePath(UserProfiles.GetLastActiveUser().Username));
            dataService.UpdateDbToMinVersion();
            LocalCache = new LocalCache(dataService);
            var cloud = new CloudService();
            SyncThread = new SyncThreadController(cloud, LocalCache);
            Sync = new SyncController(SyncThread, LocalCache, cloud);
            View = new GameObject("profile").AddComponent<DesktopProfileView>();
            Profiles.Initialize(cloud, new LambdAuthLogin(), LocalCache, View, UserProfiles, new SelectionState(), Sync, SyncThread);
            WatchDog = new AutoSyncWatchDog(Profiles, Sync, SyncThread, UserProfiles, LocalCache, 100f);
        }

        public LoginPanelController LoginPanel => View.DesktopProfileMenuController.LoginPanel;

        /// <summary>Ticks frames (about 60 a second) until the condition holds.</summary>
        public void Until(Func<bool> condition, double seconds = 20)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline) throw new TimeoutException("condition not met; dialogs: " + string.Join(" | ", DialogManager.showing.Select(d => d.GetType().Name + ":" + (d as DialogAlert)?.titleSection.title + ":" + (d as DialogAlert)?.bodyText.text)));
                FrameLoop.Tick(1f / 60);
                System.Threading.Thread.Sleep(15);
            }
        }

        public DialogAlert Alert(string title)
        {
            DialogAlert alert = null;
            Until(() => (alert = DialogManager.showing.OfType<DialogAlert>().LastOrDefault(d => d.titleSection.title == title)) != null);
            return alert;
        }

        /// <summary>Registers and verifies an account, as the user does through the app and the mail.</summary>
        public void SignUp(CloudStandIn cloud, string email, string password)
        {
            var done = false;
            Profiles.RegisterProfile(email, password, () => done = true, (code, reason) => throw new Exception(reason));
            Until(() => done);
            cloud.Verify(email);
        }

        /// <summary>Signs in through the login panel.</summary>
        public void SignIn(string email, string password, bool online = true)
        {
            View.DesktopProfileMenuController.Open();
            LoginPanel.EmailInputField.text = email;
            LoginPanel.PasswordInputField.text = password;
            LoginPanel.WorkOfflineToggle.isOn = !online;
            LoginPanel.SignInButton.onClick.Invoke();
            Until(() => LoginPanel.ProgressIndicator.gameObject.activeSelf == false);
        }

        /// <summary>Quits as the engine does (PlayerPrefs saved); the next CloudApp on the folder is the next run.</summary>
        public void Dispose()
        {
            WatchDog.Dispose();
            foreach (var name in new[] { "_autoSyncTimer", "_autoSyncPollTimer" })
            {
                var timer = typeof(AutoSyncWatchDog).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(WatchDog);
                timer.GetType().GetMethod("Stop").Invoke(timer, null);
            }
            PlayerPrefs.Save();
            ClearStaticHandlers();
        }

        /// <summary>The app's static events outlive a run; a new run starts without the old handlers.</summary>
        internal static void ClearStaticHandlers()
        {
            typeof(Application).GetField("wantsToQuit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
            foreach (var type in new[] { typeof(ProfileController), typeof(LambdAuthLogin), typeof(SyncStatusObserver), typeof(UserSyncPersistentState), typeof(Settings), typeof(ProfileDialogues), typeof(ProfileDialogMessages) })
            {
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Where(f => typeof(Delegate).IsAssignableFrom(f.FieldType)))
                {
                    field.SetValue(null, null);
                }
            }
        }
    }
}
