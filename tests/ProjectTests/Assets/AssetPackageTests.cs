/*
 * Runs scripts from the asset packages without starting the app. Each test builds its own objects
 * and advances the engine with Run, which ticks the frame loop in steps of 0.125 s. The
 * constructor gives every test a temp data path and a fresh frame loop. Picker answers are read
 * back from the dialog and toast lists, tab moves from the panel and the event system, and pooled
 * objects from their pool.
 */
using System;
using System.Linq;
using Assets.Scripts.UI.GUI.Desktop;
using DynamicPanels;
using EZObjectPools;
using MaterialUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace ProjectTests.Assets
{
    /// <summary>The app's scripts on the asset-package stand-ins, hosted by the engine's frame loop.</summary>
    [Collection("Engine")]
    public class AssetPackageTests
    {
        public AssetPackageTests()
        {
            Environment.SetEnvironmentVariable("TORDEFEN_PERSISTENT_DATA_PATH", ConsoleProcess.TempFolder());
            FrameLoop.Reset();
        }

        private static void Run(int frames)
        {
            // Eight frames make exactly 1 s of game time, which the pool test counts on.
            for (var i = 0; i < frames; i++) FrameLoop.Tick(0.125f);
        }

        [Fact]
        public void PickersHandTheUsersAnswerToTheCallerWhichToastsIt()
        {
            var demo = new GameObject("Demo").AddComponent<Example15>();
            demo.OnTimePickerButtonClicked();
            var timePicker = Assert.IsType<DialogTimePicker>(DialogManager.showing.Single());
            // The time picker opens on DateTime.MinValue's date, so only the time the test sets
            // changes it.
            Assert.Equal(DateTime.MinValue.Date, timePicker.time.Date);
            timePicker.time = DateTime.MinValue.AddHours(14).AddMinutes(5);
            // Affirming closes the dialog and toasts the chosen time in short time format.
            timePicker.AffirmativeButtonClicked();
            Assert.Equal(timePicker.time.ToShortTimeString(), ToastManager.shown.Last());
            Assert.Empty(DialogManager.showing);

            // Cancel answers too, with the date the picker opened with.
            demo.OnDatePickerButtonClicked();
            var datePicker = Assert.IsType<DialogDatePicker>(DialogManager.showing.Single());
            var opened = datePicker.date;
            datePicker.date = new DateTime(2001, 2, 3);
            // The date of 2001-02-03 set before dismissing is dropped, and the toast shows the
            // opening date in dd MMM, yyyy form.
            datePicker.DismissiveButtonClicked();
            Assert.Equal(opened.ToString("dd MMM, yyyy"), ToastManager.shown.Last());
        }

        [Fact]
        public void CtrlTabMovesToTheNextTabOfTheSelectedPanelAndShiftGoesBackAround()
        {
            var events = new GameObject("Events").AddComponent<EventSystem>();
            new GameObject("Navigation").AddComponent<PanelNavigationController>();
            var panel = new GameObject("Canvas").AddComponent<DynamicPanelsCanvas>().AddPanel();
            var buttons = Enumerable.Range(0, 3).Select(i =>
            {
                var button = new GameObject("Tab" + i).AddComponent<Button>();
                panel.AddTab("tab" + i, (RectTransform)button.transform);
                return button.gameObject;
            }).ToArray();
            // Selecting tab 0's button makes this panel the selected one for the navigation
            // controller.
            events.SetSelectedGameObject(buttons[0], null);

            // Ctrl and Tab held for one frame move to tab 1, select its button and hide tab 0's
            // content.
            Input.SetKey(KeyCode.LeftControl, true);
            Input.SetKey(KeyCode.Tab, true);
            Run(1);
            Assert.Equal(1, panel.ActiveTab);
            Assert.Same(buttons[1], events.currentSelectedGameObject);
            Assert.False(buttons[0].activeSelf);

            // Tab is released for a frame between presses so that each one counts as a new press.
            // With Shift held, two presses go back from 1 to 0 and then wrap around to 2.
            Input.SetKey(KeyCode.Tab, false);
            Input.SetKey(KeyCode.LeftShift, true);
            Run(1);
            Input.SetKey(KeyCode.Tab, true);
            Run(1);
            Input.SetKey(KeyCode.Tab, false);
            Run(1);
            Input.SetKey(KeyCode.Tab, true);
            Run(1);
            Assert.Equal(2, panel.ActiveTab);
            Assert.Same(buttons[2], events.currentSelectedGameObject);
            // Input keys are shared state, so all three are released for later tests.
            foreach (var key in new[] { KeyCode.LeftControl, KeyCode.LeftShift, KeyCode.Tab }) Input.SetKey(key, false);
        }

        [Fact]
        public void APooledObjectGoesBackToItsPoolOnceItsTimeIsUp()
        {
            var template = new GameObject("Spark");
            template.SetActive(false);
            // TimedDisable turns the object off after 1 s, and the pool holds one object.
            template.AddComponent<TimedDisable>().DisableTime = 1f;
            var pool = EZObjectPool.CreateObjectPool(template, "Sparks", 1, false, true, false);

            // The only object is handed out, so a second request fails. Unparenting it lets the
            // test see it return to the pool.
            Assert.True(pool.TryGetNextObject(Vector3.zero, Quaternion.identity, out var spark));
            spark.transform.SetParent(null);
            Assert.False(pool.TryGetNextObject(Vector3.zero, Quaternion.identity, out _));
            Run(8); // 1 s: not yet past the time
            Assert.True(spark.activeSelf);
            // The ninth frame reaches 1.125 s, past the time. The object is off and back under the
            // pool, and the next request hands out the same object.
            Run(1);
            Assert.False(spark.activeSelf);
            Assert.Same(pool.transform, spark.transform.parent);
            Assert.True(pool.TryGetNextObject(Vector3.zero, Quaternion.identity, out var again));
            Assert.Same(spark, again);
        }
    }
}
