/*
 * Runs cloud sync end to end between two device folders that share one user. Each test starts a
 * CloudStandIn and opens a CloudApp per folder with SignedIn, changes that device's local cache,
 * and drives a run with SyncNow, which presses the sync button and waits for the run's success or
 * error event. In the two-device tests each app is disposed before the other device's app opens,
 * so every run sees only what earlier runs left on the cloud. Checks read the run's
 * SyncProcessContext (status code, change reports, dirty ids) and the local cache afterwards.
 * Other tests cover auto sync, a session the cloud rejects, and fetches the cloud answers only in
 * part.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Cloud;
using Assets.Scripts.Profile;
using Assets.Scripts.Sync;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI.GUI.CommonUI;
using Assets.Scripts.UI.GUI.LanguageSource;
using Assets.Scripts.UI.Helpers;
using ProjectTests.LocalStore;
using Xunit;

namespace ProjectTests.Cloud
{
    /// <summary>Cloud sync (A14): two devices (two app folders, one user) through the sync button,
    /// SyncController, SyncThreadController and V4Sync against the cloud stand-in.</summary>
    [Collection("Engine")]
    public class SyncTests
    {
        /// <summary>
        /// One account shared by both device folders, so whatever one device uploads belongs to the
        /// user the other device signs in as.
        /// </summary>
        private const string Email = "diver@example.org";
        private const string Password = "secret";
        /// <summary>
        /// Instance fields, and xUnit builds a new instance for each test, so every test starts
        /// with two empty device folders.
        /// </summary>
        private readonly string _deviceA = ConsoleProcess.TempFolder();
        private readonly string _deviceB = ConsoleProcess.TempFolder();

        /// <summary>
        /// Builds the dive with the given number, dated January `number` 2026 at 09:30 UTC. Only
        /// numbers 1 to 31 are valid days, and the DateTime constructor throws for any other. The
        /// raw depths 100, 250 and 120 read back as 10, 25 and 12 in the displayable records.
        /// </summary>
        internal static DiveLog Dive(int number)
        {
            return LocalStoreTests.Parse(number, new DateTime(2026, 1, number, 9, 30, 0, DateTimeKind.Utc), new[] { 100, 250, 120 });
        }

        /// <summary>Starts the device's app signed in online (the first run signs up or in).</summary>
        internal static CloudApp SignedIn(CloudStandIn cloud, string folder, bool signUp = false, bool autoSync = false)
        {
            var app = new CloudApp(folder, autoSync);
            // Only the first device of a test signs up, and later devices sign in to the account
            // it created.
            if (signUp) app.SignUp(cloud, Email, Password);
            app.SignIn(Email, Password);
            // Fails early if sign-in did not leave the last active user working online.
            Assert.True(app.UserProfiles.GetLastActiveUser().IsWorkingOnline);
            return app;
        }

        /// <summary>Presses the sync button and waits for the run's end; returns its context.</summary>
        internal static SyncProcessContext SyncNow(CloudApp app)
        {
            SyncProcessContext finished = null;
            // One handler serves both outcomes, so a failed run ends the wait just as a successful
            // one does and its context is returned as well.
            Action<SyncProcessContext> done = context => finished = context;
            // The handlers are attached before the button is pressed, so a run that ends at once
            // is still caught.
            app.SyncThread.OnSyncFlowSuccess += done;
            app.SyncThread.OnSyncFlowError += done;
            app.View.SyncButton.onClick.Invoke();
            app.Until(() => finished != null);
            // Detaching keeps earlier captures from piling up on the thread controller across
            // repeated SyncNow calls.
            app.SyncThread.OnSyncFlowSuccess -= done;
            app.SyncThread.OnSyncFlowError -= done;
            return finished;
        }

        [Fact]
        public void DiveAddedOnOneDeviceAppearsOnTheOther()
        {
            var dive = Dive(1);
            using (var cloud = new CloudStandIn())
            {
                using (var a = SignedIn(cloud, _deviceA, signUp: true))
                {
                    // The dive is only in A's cache, so the run has it as a local change to send.
                    a.LocalCache.AddOrUpdate(dive);
                    var progress = new List<ProgressEvent>();
                    a.SyncThread.OnCloudAndDataServiceProgress += progress.Add;
                    var context = SyncNow(a);
                    // Status code 0 is the success result that the later tests also check for.
                    Assert.Equal(0, context.SyncV3Result.StatusCode);
                    Assert.Equal(SyncThreadController.SYNC_COMPLETE_SUCCESS, context.ProcessMessageStatus);
                    // RemoteChangeReport lists what this run changed on the cloud: here only the
                    // one uploaded dive.
                    Assert.Equal(dive.DiveID, context.SyncV3Result.RemoteChangeReport.DiveLogsChanged.Single().Id);
                    // Progress events can arrive after the flow event, so this waits until the
                    // 100-percent event has been seen.
                    a.Until(() => progress.Any(p => p.numerator == 100f));
                    Assert.Contains(progress, p => p.flavourtext == "CloudSyncable:Send:");
                }

                using (var b = SignedIn(cloud, _deviceB))
                {
                    // B's folder is new, so its cache is empty until its first sync.
                    Assert.Empty(b.LocalCache.GetDiveLogList());
                    var context = SyncNow(b);
                    Assert.Equal(0, context.SyncV3Result.StatusCode);
                    var received = b.LocalCache.GetDiveLogList().Single();
                    Assert.Equal(dive.DiveID, received.DiveID);
                    Assert.Equal(dive.DiveLogFooter.MaxDiveDepth, received.DiveLogFooter.MaxDiveDepth);
                    // The samples survive the round trip: raw depths 100, 250 and 120 come back as
                    // 10, 25 and 12.
                    Assert.Equal(new[] { 10f, 25f, 12f }, b.LocalCache.GetDisplayableDiveLogRecords(dive.DiveID).Select(r => r.Depth));
                    // The received dive is marked dirty in the run's context.
                    Assert.Contains(dive.DiveID, context.DirtyDiveIds);
                }
            }
        }

        [Fact]
        public void EditAndDeleteTravelBothWays()
        {
            var dive = Dive(2);
            using (var cloud = new CloudStandIn())
            {
                using (var a = SignedIn(cloud, _deviceA, signUp: true))
                {
                    a.LocalCache.AddOrUpdate(dive);
                    // A uploads the dive. B then downloads it in its first run below.
                    SyncNow(a);
                }
                using (var b = SignedIn(cloud, _deviceB))
                {
                    SyncNow(b);
                    var details = b.LocalCache.GetDiveLog(dive.DiveID).DiveLogDetails;
                    // B changes only the site in the details, and its second run sends that edit.
                    details.Site.Value = "Blue Hole";
                    b.LocalCache.UpdateDiveLogDetails(details);
                    Assert.Equal(0, SyncNow(b).SyncV3Result.StatusCode);
                }
                using (var a = SignedIn(cloud, _deviceA))
                {
                    var context = SyncNow(a);
                    // On A the pull shows up in LocalChangeReport as a details change for the
                    // dive, not as a new dive.
                    Assert.Equal(dive.DiveID, context.SyncV3Result.LocalChangeReport.DetailsChanged.Single().Id);
                    Assert.Equal("Blue Hole", a.LocalCache.GetDiveLog(dive.DiveID).DiveLogDetails.Site.Value);
                    // Deletes are stamped to the whole second: a later second than the edit's.
                    System.Threading.Thread.Sleep(1100);
                    // The delete is stored for the next run to send.
                    a.LocalCache.Delete(dive.DiveID);
                    Assert.Equal(0, SyncNow(a).SyncV3Result.StatusCode);
                }
                using (var b = SignedIn(cloud, _deviceB))
                {
                    // B still holds the dive until it syncs.
                    Assert.Single(b.LocalCache.GetDiveLogList());
                    var context = SyncNow(b);
                    // The failure message includes the result and its failure reasons, so a
                    // non-zero status explains itself.
                    Assert.True(context.SyncV3Result.StatusCode == 0, context.SyncV3Result + " " + string.Join(",", context.SyncV3Result.GetSyncFailureReasons()));
                    // The delete reaches B as a local change, and the dive leaves B's list.
                    Assert.Equal(dive.DiveID, context.SyncV3Result.LocalChangeReport.DeletesChanged.Single().Id);
                    Assert.Empty(b.LocalCache.GetDiveLogList());
                }
            }
        }
    

        [Fact]
        public void AutoSyncStartsAfterALocalEditAndOnThePushMessage()
        {
            using (var cloud = new CloudStandIn())
            using (var a = SignedIn(cloud, _deviceA, signUp: true, autoSync: true))
            {
                // The toast controller listens to the same sync thread, so its text follows the
                // pending state.
                var toasts = new UnityEngine.GameObject("toasts").AddComponent<ToastStatusController>();
                toasts.Init(a.SyncThread);
                // The toast's text can only be reached through the controller's private
                // _toastStatus field, so it is read by reflection.
                var toast = (ToastStatus)typeof(ToastStatusController).GetField("_toastStatus", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(toasts);
                var runs = new List<SyncProcessContext>();
                a.SyncThread.OnSyncFlowSuccess += runs.Add;
                // With auto sync on, a first run starts by itself after sign-in. The wait for it
                // keeps that run from being counted as the one the edit triggers.
                a.Until(() => runs.Count == 1);
                var local = Dive(3);
                a.LocalCache.AddOrUpdate(local);
                // The pending-change counter is kept per user email and counts the one unsent
                // edit.
                Assert.Equal(1, UserSyncPersistentState.GetSyncChangeCount(Email));
                Assert.Equal(LanguageSourceCommon.SyncStatusLocalPending, toast.Text);
                // A second run starts by itself because of the edit. The wait allows up to 40
                // instead of the default.
                a.Until(() => runs.Count == 2, 40);
                Assert.Equal(local.DiveID, runs[1].SyncV3Result.RemoteChangeReport.DiveLogsChanged.Single().Id);
                // The counter goes back to zero once the edit has been sent.
                Assert.Equal(0, UserSyncPersistentState.GetSyncChangeCount(Email));

                // Another device of the user uploads a dive and announces it on the push channel.
                var remote = Dive(4);
                // Logs in straight against the cloud as a second device, "other", to get a session
                // token for the same user.
                var session = CloudService.Send(System.Net.Http.HttpMethod.Post, "/auth/login",
                    new { Username = Email, Password = Password, DeviceId = "other" }, null).Result.Body;
                var credentials = new ServiceCredentials { UserName = Email, Token = (string)session["token"] };
                var other = new CloudService();
                // A metadata fetch since DateTime.MinValue gives the sync token that
                // SetDiveLogsAsync needs.
                var metadata = other.GetDiveLogSyncMetadataSinceAsync(credentials, DateTime.MinValue).Result;
                var now = DateTime.UtcNow;
                // The metadata stamps the dive as created and last changed by "other", at the
                // current time.
                var meta = new SyncV3Metadata { Id = remote.DiveID, CreatedTime = now, LastModifiedServerTime = now, CreatedDevice = "other", LastModifiedDevice = "other" };
                Assert.Equal(0, other.SetDiveLogsAsync(metadata.Token, new List<SyncV3Metadata> { meta }, new List<DiveLog> { remote }).Result.ErrorCode);
                // Posting a sync status for "other" is the push announcement that should wake
                // device A.
                Assert.Equal(0, CloudService.Send(System.Net.Http.HttpMethod.Post, "/sync/status",
                    new { DeviceId = "other", LastModifiedDateTime = now }, credentials.Token).Result.ErrorCode);

                // The push alone switches the toast to remote pending before any run has pulled
                // the dive.
                a.Until(() => toast.Text == LanguageSourceCommon.SyncStatusRemotePending);
                a.Until(() => runs.Count == 3, 40);
                // The third run pulls the other device's dive as a local change.
                Assert.Equal(remote.DiveID, runs[2].SyncV3Result.LocalChangeReport.DiveLogsChanged.Single().Id);
                Assert.NotNull(a.LocalCache.GetDiveLog(remote.DiveID));
            }
        }

        [Fact]
        public void CloudErrorFailsTheSyncOnceWithItsReason()
        {
            using (var cloud = new CloudStandIn())
            using (var a = SignedIn(cloud, _deviceA, signUp: true))
            {
                // The password is reset elsewhere, which ends this device's session on the cloud.
                var recovered = false;
                // Asks for a password reset. The success callback sets the flag, and failures are
                // ignored.
                a.Profiles.ForgotPassword(Email, () => recovered = true, (code, reason) => { });
                a.Until(() => recovered);
                var code = cloud.Mail("password reset mail to " + Email).Split(' ').Last();
                // Resetting with a new password leaves the app's current session invalid on the
                // cloud.
                Assert.Equal(0, CloudService.Send(System.Net.Http.HttpMethod.Post, "/auth/reset",
                    new { Email, Code = code, Password = "new secret" }, null).Result.ErrorCode);

                var errors = 0;
                // Counts every error event, so a failure raised twice would show up below.
                a.SyncThread.OnSyncFlowError += context => errors++;
                a.LocalCache.AddOrUpdate(Dive(5));
                var failed = SyncNow(a);
                // The edit is still pending after the failed sync.
                Assert.Equal(1, UserSyncPersistentState.GetSyncChangeCount(Email));
                // Status 1 is a failed run, and its reason carries the cloud's 401.
                Assert.Equal(1, failed.SyncV3Result.StatusCode);
                Assert.Equal(401, failed.SyncV3Result.SyncFailReason.Code);
                Assert.Equal(SyncThreadController.SYNC_MESSAGE_FAIL, failed.ProcessMessageStatus);
                a.Alert(ProfileDialogues.COULD_NOT_SYNC_STRING);
                // Thirty frames at 1/60 s give a repeated error event time to fire before the
                // count is checked.
                for (var frame = 0; frame < 30; frame++) UnityEngine.FrameLoop.Tick(1f / 60);
                Assert.Equal(1, errors);
                // The failed run leaves no sync context active in the controller.
                Assert.Equal(0, a.Sync.ActiveSyncContextCount);
            }
        }

        [Fact]
        public void IdsTheCloudLeavesUnprocessedFailTheSyncBeforeAnyWrite()
        {
            // The stand-in answers one item per fetch: seven dives outlast the five retries.
            using (var cloud = new CloudStandIn("--batch-limit", "1"))
            {
                using (var a = SignedIn(cloud, _deviceA, signUp: true))
                {
                    // Seven dives, numbered 10 through 16, each with details, so B's run has
                    // details to fetch for all of them.
                    foreach (var dive in Enumerable.Range(10, 7).Select(Dive))
                    {
                        dive.DiveLogDetails = new DiveLogDetails(dive.DiveID);
                        dive.DiveLogDetails.Site.Value = "Reef";
                        a.LocalCache.AddOrUpdate(dive);
                    }
                    // The upload from A is not limited and succeeds.
                    Assert.Equal(0, SyncNow(a).SyncV3Result.StatusCode);
                }
                using (var b = SignedIn(cloud, _deviceB))
                {
                    var context = SyncNow(b);
                    // B's download ends in LOCAL_CHANGE_FAILED with a details failure reason. None
                    // of the seven dives reaches B's cache.
                    Assert.Equal(SyncV3Result.LOCAL_CHANGE_FAILED, context.SyncV3Result.StatusCode);
                    Assert.NotNull(context.SyncV3Result.LocalChangeReport.DetailsFailureReason);
                    Assert.Empty(b.LocalCache.GetDiveLogList());
                }
            }
        }
    }
}
