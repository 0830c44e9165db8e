using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Scripts.UI.GUI.CommonUI.SettingsSelection;
using Assets.Scripts.UI.GUI.Mobile;
using Assets.Scripts.UI.GUI.Desktop.Panels.DiveGraph;
using Assets.Scripts.UI.ViewState;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using ProjectTests.Selection;
using DynamicPanels;
using Host;
using MaterialUI;
using UnityEngine;
using Xunit;

namespace ProjectTests.App
{
    /// <summary>The app as the host example starts it (composition root on a root object, frame
    /// loop), driven through its handlers with the host's commands.</summary>
    [Collection("Engine")]
    public class AppStartTests
    {
        private readonly string _root = ConsoleProcess.TempFolder();
        private readonly HostCommands _commands = new HostCommands();

        public AppStartTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", _root);
            FrameLoop.Reset();
        }

        private static void Start(bool mobile)
        {
            FrameLoop.Reset();
            Program.Start(mobile);
            for (var i = 0; i < 3; i++) FrameLoop.Tick(0.05f);
        }

        private void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                var frames = _commands.Run(line);
                for (var i = 0; i < frames; i++) FrameLoop.Tick(0.05f);
            }
        }

        private static T Find<T>(string objectName = null) where T : Component
        {
            return (T)HostCommands.Find(typeof(T).Name + (objectName == null ? "" : "@" + objectName));
        }

        private static Panel[] Panels()
        {
            return Find<DynamicPanelView>().canvas.Panels.ToArray();
        }

        [Fact]
        public void SettingsWidgetsChangeUnitsAndDateFormatAndTheLayoutIsSavedOnQuitAndRestored()
        {
            var id = TestDives.Add(LocalCacheToSyncableAdaptor.SyncableInstance, 42, new DateTime(2026, 1, 31, 9, 30, 0), 0x1A2B3C4D, 31.5f, 1234);
            Start(false);
            SelectionState.Instance.SelectedDives = new List<long> { id };
            var graph = Find<DiveGraphPanelController>().DiveGraphView;
            Assert.Equal("2026-01-31", graph.DateHeader.text);
            Assert.EndsWith("m", graph.MaxDepthHeader.text);
            Assert.Equal(600f, ((RectTransform)Panels()[0].transform).sizeDelta.x);

            Run("call DropdownMenuView@_settingsMenuView Open", "call InputSelectionWidget@LengthUnit _button", "answer 1",
                "call InputSelectionWidget@DateFormat _button", "answer 1", "call DynamicPanelView LoadTordefenCloudLayout");
            Assert.Equal(Settings.LengthUnits.Imperial, Settings.LengthUnit);
            Assert.Equal("ft", Settings.FriendlyLengthUnit);
            Assert.Equal("Feet", Find<SettingPropertyMaster>("LengthUnit").SelectionName);
            Assert.Equal("31/01/2026", graph.DateHeader.text);
            Assert.EndsWith("ft", graph.MaxDepthHeader.text);
            Assert.Empty(DialogManager.showing);
            Assert.Equal(960f, ((RectTransform)Panels()[0].transform).sizeDelta.x);

            Run("quit");
            Assert.True(FrameLoop.HasQuit);
            Assert.True(File.Exists(Path.Combine(_root, "guest", "currentLayout.Layout")));

            Settings.SetLengthUnits(Settings.LengthUnits.Metric);
            Start(false);
            Assert.Equal(Settings.LengthUnits.Imperial, Settings.LengthUnit);
            Assert.Equal(Settings.DateTimeUnits.DMY, Settings.DateFormat);
            Assert.Equal(960f, ((RectTransform)Panels()[0].transform).sizeDelta.x);
            Settings.LengthUnit = Settings.LengthUnits.Metric;
            Settings.DateFormat = Settings.DateTimeUnits.YMD;
        }
    
        [Fact]
        public void MobileMoreOpensSettingsAndAboutAndTheirBackButtonsReturnToMore()
        {
            Start(true);
            var more = Find<MoreWindowController>();
            var settings = Find<SettingsWindow>();
            var about = Find<AboutWindow>();
            Assert.False(settings.gameObject.activeSelf);

            Run("call MoreWindowController SettingsButton");
            Assert.True(settings.gameObject.activeSelf);
            Run("call SettingsWindow BackButton");
            Assert.False(settings.gameObject.activeSelf);
            Assert.True(more.gameObject.activeSelf);

            Run("call AboutWindow Open");
            Assert.True(about.gameObject.activeSelf);
            Assert.Equal("Version: 1.0.0", about.VersionText.text);
            Run("call AboutWindow BackButton");
            Assert.False(about.gameObject.activeSelf);
            Assert.True(more.gameObject.activeSelf);

            Run("call MoreWindowController SettingsButton", "call InputSelectionWidget@TankUnit _button", "answer 1");
            Assert.Equal(Settings.TankUnits.Bar, Settings.TankUnit);
        }
    }
}
