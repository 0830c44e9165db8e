using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DiveLogParser.Utility;
using Assets.Scripts.Sync.SyncV3;
using Assets.Scripts.Sync.SyncV4;
using Assets.Scripts.UI.Helpers;
using ProjectTests.DiveLogs;
using Xunit;

namespace ProjectTests.Cloud
{
    /// <summary>Cloud sync (A14): two devices (two app folders, one user) through the sync button,
    /// SyncController, SyncThreadController and V4Sync against the cloud stand-in.</summary>
    [Collection("Engine")]
    public class SyncTests
    {
        private const string Email = "diver@example.org";
        private const string Password = "secret";
        private readonly string _deviceA = ConsoleProcess.TempFolder();
        private readonly string _deviceB = ConsoleProcess.TempFolder();

        internal static DiveLog Dive(int number)
        {
            return DiveLogUtil.ParseRawDiveLog(DiveLogParsingTests.PnfLog(10, 2000, 100, 250, 120), 0x1A2B3C4D, "Model", number,
                new DateTime(2026, 1, number, 9, 30, 0, DateTimeKind.Utc), "0E-0E", 0x30).Single();
        }

        /// <summary>Starts the device's app signed in online (the first run signs up or in).</summary>
        internal static CloudApp SignedIn(CloudStandIn cloud, string folder, bool signUp = false, bool autoSync = false)
        {
            var app = new CloudApp(folder, autoSync);
            if (signUp) app.SignUp(cloud, Email, Password);
            app.SignIn(Email, Password);
            Assert.True(app.UserProfiles.GetLastActiveUser().IsWorkingOnline);
            return app;
        }

        /// <summary>Presses the sync button and waits for the run's end; returns its context.</summary>
        internal static SyncProcessContext SyncNow(CloudApp app)
        {
            SyncProcessContext finished = null;
            Action<SyncProcessContext> done = context => finished = context;
            app.SyncThread.OnSyncFlowSuccess += done;
            app.SyncThread.OnSyncFlowError += done;
            app.View.SyncButton.onClick.Invoke();
            app.Until(() => finished != null);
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
                    a.LocalCache.AddOrUpdate(dive);
                    var progress = new List<ProgressEvent>();
                    a.SyncThread.OnCloudAndDataServiceProgress += progress.Add;
                    var context = SyncNow(a);
                    Assert.Equal(0, context.SyncV3Result.StatusCode);
                    Assert.Equal(SyncThreadController.SYNC_COMPLETE_SUCCESS, context.ProcessMessageStatus);
                    Assert.Equal(dive.DiveID, context.SyncV3Result.RemoteChangeReport.DiveLogsChanged.Single().Id);
                    a.Until(() => progress.Any(p => p.numerator == 100f));
                    Assert.Contains(progress, p => p.flavourtext == "CloudSyncable:Send:");
                }

                using (var b = SignedIn(cloud, _deviceB))
                {
                    Assert.Empty(b.LocalCache.GetDiveLogList());
                    var context = SyncNow(b);
                    Assert.Equal(0, context.SyncV3Result.StatusCode);
                    var received = b.LocalCache.GetDiveLogList().Single();
                    Assert.Equal(dive.DiveID, received.DiveID);
                    Assert.Equal(dive.DiveLogFooter.MaxDiveDepth, received.DiveLogFooter.MaxDiveDepth);
                    Assert.Equal(new[] { 10f, 25f, 12f }, b.LocalCache.GetDisplayableDiveLogRecords(dive.DiveID).Select(r => r.Depth));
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
                    SyncNow(a);
                }
                using (var b = SignedIn(cloud, _deviceB))
                {
                    SyncNow(b);
                    var details = b.LocalCache.GetDiveLog(dive.DiveID).DiveLogDetails;
                    details.Site.Value = "Blue Hole";
                    b.LocalCache.UpdateDiveLogDetails(details);
                    Assert.Equal(0, SyncNow(b).SyncV3Result.StatusCode);
                }
                using (var a = SignedIn(cloud, _deviceA))
                {
                    var context = SyncNow(a);
                    Assert.Equal(dive.DiveID, context.SyncV3Result.LocalChangeReport.DetailsChanged.Single().Id);
                    Assert.Equal("Blue Hole", a.LocalCache.GetDiveLog(dive.DiveID).DiveLogDetails.Site.Value);
                    // Deletes are stamped to the whole second: a later second than the edit's.
                    System.Threading.Thread.Sleep(1100);
                    a.LocalCache.Delete(dive.DiveID);
                    Assert.Equal(0, SyncNow(a).SyncV3Result.StatusCode);
                }
                using (var b = SignedIn(cloud, _deviceB))
                {
                    Assert.Single(b.LocalCache.GetDiveLogList());
                    var context = SyncNow(b);
                    Assert.True(context.SyncV3Result.StatusCode == 0, context.SyncV3Result + " " + string.Join(",", context.SyncV3Result.GetSyncFailureReasons()));
                    Assert.Equal(dive.DiveID, context.SyncV3Result.LocalChangeReport.DeletesChanged.Single().Id);
                    Assert.Empty(b.LocalCache.GetDiveLogList());
                }
            }
        }
    }
}
