using System;
using System.Reflection;
using Assets.Scripts.UI.GUI.Mobile;
using UnityEngine;
using Xunit;
using Xunit.Sdk;

namespace ProjectTests.Engine
{
    /// <summary>The engine stand-in keeps one static world, so its tests run one at a time.</summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    [AppStaticEventsCleared]
    public class EngineCollection
    {
    }

    /// <summary>After each test the app's static events (and the process-wide paired computer
    /// list's) drop the handlers of its now destroyed objects, as a new run starts without them.</summary>
    public sealed class AppStaticEventsClearedAttribute : BeforeAfterTestAttribute
    {
        public override void After(MethodInfo methodUnderTest)
        {
            // Static handlers live for the whole process: the cloud app's are cleared, then the
            // private OnListChanged field on the shared paired-computers instance is set to null
            // by reflection.
            ProjectTests.Cloud.CloudApp.ClearStaticHandlers();
            typeof(PairedDiveComputers).GetField("OnListChanged", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(PairedDiveComputers.instance, null);
        }
    }

    /// <summary>The app's scripts hosted by the engine stand-in's frame loop, each test a fresh run.</summary>
    [Collection("Engine")]
    public class FrameLoopTests
    {
        /// <summary>
        /// Eight ticks make one second, so Run(4) covers 0.5 s.
        /// </summary>
        private const float Frame = 0.125f;

        public FrameLoopTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", ConsoleProcess.TempFolder());
            FrameLoop.Reset();
        }

        private static void Run(int frames)
        {
            // Each tick advances the loop by one Frame, with no wall-clock waiting.
            for (var i = 0; i < frames; i++) FrameLoop.Tick(Frame);
        }

        [Fact]
        public void RotationManagerPollsInACoroutineAndRunsListenersOnTheNextUpdate()
        {
            var calls = 0;
            // OnOrientationChange is static, so the test clears it at the end.
            MobileDeviceRotationManager.OnOrientationChange.Add(() => calls++);
            var host = new GameObject("Root");
            host.AddComponent<EventProcessor>();
            var manager = host.AddComponent<MobileDeviceRotationManager>();
            // Portrait autorotation is expected to be enabled once the manager is added.
            Assert.True(Screen.autorotateToPortrait);

            Screen.orientation = ScreenOrientation.Portrait;
            // Three ticks reach 0.375 s, short of the first 0.5 s poll.
            Run(3);
            Assert.Equal(0, calls);
            Run(1); // 0.5 s: the poll queues the listener ...
            Assert.Equal(0, calls);
            Run(1); // ... and the processor's next Update runs it.
            Assert.Equal(1, calls);

            // Destroying one manager ends every manager's polling loop: the other's coroutine ends.
            new GameObject("Other").AddComponent<MobileDeviceRotationManager>();
            // The second manager exists before the first is destroyed; the orientation change then
            // goes unnoticed for 16 ticks (2 s), which shows the remaining manager stopped polling
            // as well.
            UnityEngine.Object.Destroy(manager);
            Run(1);
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Run(16);
            Assert.Equal(1, calls);
            // Cleared so that later tests start without this counter.
            MobileDeviceRotationManager.OnOrientationChange.Clear();
        }

        [Fact]
        public void SettingsBackButtonOpensTheTargetWindowAndHidesItsOwnObject()
        {
            // Neither window has its target object assigned, so each shows and hides itself; the
            // back button is a placeholder that still raises its click.
            var settings = new GameObject("Settings").AddComponent<SettingsWindow>();
            var home = new GameObject("Home").AddComponent<SettingsWindow>();
            // Each window targets the other, and home is closed first so the back button has to
            // show it again.
            settings.Initialize(home);
            home.Initialize(settings);
            home.Close();
            Run(1);

            // Invoking onClick directly skips any input handling.
            settings.BackButton.onClick.Invoke();
            Assert.True(home.gameObject.activeSelf);
            Assert.False(settings.gameObject.activeSelf);
        }

        [Fact]
        public void ExpandEasesTowardTheTargetOverOneSecondAndReportsOnceWhenDone()
        {
            var panel = new GameObject("Panel").AddComponent<ExpandController>();
            panel.expandingObject = (RectTransform)new GameObject("Expanding").transform;
            panel.HidingObject = (RectTransform)new GameObject("Hiding").transform;
            var target = (RectTransform)new GameObject("Target").transform;
            // The target anchors at (0, 1), the values the expanding rect is expected to reach.
            target.anchorMin = new Vector2(0f, 1f);
            var finished = 0;
            panel.FinishedResizeAction = () => finished++;
            Run(1);
            Assert.Equal(1, finished); // idle at start, it reports on its first frame

            panel.Expand(target);
            // Half a second in, anchorMin.x is expected to lie strictly between its start and the
            // target.
            Run(4);
            Assert.InRange(panel.expandingObject.anchorMin.x, 0.01f, 0.49f);
            Assert.Equal(1, finished);
            // Nine ticks, 1.125 s, pass the one-second ease, so FinishedResizeAction fires once
            // more.
            Run(5);
            Assert.Equal(2, finished);
            Assert.Equal(0f, panel.expandingObject.anchorMin.x, 2);
            Assert.Equal(1f, panel.expandingObject.anchorMin.y, 2);
            // Another second of ticks reports nothing, so completion is reported once per Expand.
            Run(8);
            Assert.Equal(2, finished);
        }

        [Fact]
        public void DestroyTakesEffectAtTheEndOfTheFrameAndAnInactiveWindowStays()
        {
            var banner = new GameObject("Banner");
            banner.AddComponent<DestroyIfProduction>();
            var window = new GameObject("Window").AddComponent<CloseWindowManager>();
            window.gameObject.SetActive(false);
            // Closing an inactive window is expected to leave it in place, even after a tick.
            window.Close();
            Run(1);
            // banner is still a live reference, so == null passes only through the engine object's
            // equality for destroyed objects.
            Assert.True(banner == null);
            Assert.True(window != null);

            window.gameObject.SetActive(true);
            window.Close();
            // Still present right after Close; removal waits for the end of the frame.
            Assert.True(window != null);
            Run(1);
            Assert.True(window == null);
        }

        [Fact]
        public void QuitTellsTheRunnerThatTheApplicationIsQuitting()
        {
            // isQuitting is static and survives between tests, so it is reset before and after.
            RunnerBehaviour.isQuitting = false;
            new GameObject("Runner").AddComponent<RunnerBehaviour>();
            Run(1);
            Assert.False(RunnerBehaviour.isQuitting);

            Application.Quit();
            // Both flags are expected set at once, without a tick.
            Assert.True(RunnerBehaviour.isQuitting);
            Assert.True(FrameLoop.HasQuit);
            RunnerBehaviour.isQuitting = false;
        }

        [Fact]
        public void WorkSpaceInitializerLoadsSettingsAndChosenUnitsSurviveARestart()
        {
            new GameObject("WorkSpace").AddComponent<SettingsWorkSpaceInitializer>();
            // The initializer's setup is expected to have run on AddComponent, with no tick.
            Assert.Equal(30, Application.targetFrameRate);
            var device = PlayerPrefs.GetString(Settings.DEVICE_UNIQUE_ID_KEY);
            Assert.NotEmpty(device);
            Settings.SetLengthUnits(Settings.LengthUnits.Imperial);
            Settings.SetTankUnits(Settings.TankUnits.Bar);
            // Quit ends the run as an app exit would; Reset then starts a new run over the same
            // persistent folder.
            Application.Quit();

            FrameLoop.Reset();
            // The static unit fields get other values, so the asserts below pass only if the
            // initializer reloads the saved choices.
            Settings.LengthUnit = Settings.LengthUnits.Metric;
            Settings.TankUnit = Settings.TankUnits.PSI;
            new GameObject("WorkSpace").AddComponent<SettingsWorkSpaceInitializer>();
            Assert.Equal(Settings.LengthUnits.Imperial, Settings.LengthUnit);
            Assert.Equal("Bar", Settings.FriendlyTankUnit);
            Assert.Equal(device, PlayerPrefs.GetString(Settings.DEVICE_UNIQUE_ID_KEY));
            // The units go back to metric and PSI for the tests that follow in this process.
            Settings.SetLengthUnits(Settings.LengthUnits.Metric);
            Settings.SetTankUnits(Settings.TankUnits.PSI);
        }
    }
}
