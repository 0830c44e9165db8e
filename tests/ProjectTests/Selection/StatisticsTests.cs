/*
 * Checks the statistics screens on the real store. A DiveLogStatisticsController is initialised
 * with a desktop or mobile view, its rows factory and a shared SelectionState, and the category
 * dropdown picks which columns are built. The desktop test reads the rendered table row by row.
 * The mobile test opens the statistics tab through the home navigation and reads the cards created
 * from a prefab. Values are compared after rich-text tags are stripped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.DiveLogStatistics.Common;
using Assets.Scripts.DiveLogStatistics.Desktop;
using Assets.Scripts.DiveLogStatistics.Mobile;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.GUI.Mobile;
using Assets.Scripts.UI.ViewState;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ProjectTests.Selection
{
    /// <summary>Statistics (job A8) and the typed filter (A5) through the real controller, views and store.</summary>
    [Collection("Engine")]
    public class StatisticsTests
    {
        private readonly LocalCacheToSyncableAdaptor _store = TestDives.NewStore();
        private readonly SelectionState _state = new SelectionState();
        private readonly long[] _ids;

        public StatisticsTests()
        {
            _ids = TestDives.AddThree(_store);
        }

        private DesktopDiveLogStatisticsView Desktop()
        {
            var view = new GameObject("Statistics").AddComponent<DesktopDiveLogStatisticsView>();
            view.NumberOfDivesText = new GameObject("Count").AddComponent<Text>();
            new DiveLogStatisticsController().Initialize(view, new DesktopStatisticRowsFactory(), _store, _state);
            return view;
        }

        private static string[] Row(DesktopDiveLogStatisticsView view, string statistic)
        {
            // Finds the single row whose first cell is the statistic's name and returns the rest,
            // one cell per column after "Statistic". Single throws if the name is missing or
            // repeated.
            return view.DiveLogStatisticsTable.data.Single(row => row.elements[0] == statistic).elements.Skip(1).ToArray();
        }

        private static string Plain(string richText)
        {
            // Removes anything in angle brackets, so "<b>3</b>" becomes "3".
            return System.Text.RegularExpressions.Regex.Replace(richText, "<[^>]+>", "");
        }

        [Fact]
        public void DesktopStatisticsShowTheCategoryColumnsForTheSelectedDives()
        {
            // Registering a friendly name for computer A's serial is what makes its column header
            // end in that name below.
            PairedDiveComputers.instance.Add(new DiveComputer { SerialNumber = "1A2B3C4D", FriendlyName = "My Computer" });
            var view = Desktop();
            // Before any selection is made, all three dives count as included.
            Assert.Equal("Dives Included: 3/3", view.NumberOfDivesText.text);
            Assert.Equal("Dive Mode", view.CategoryDropdown.options[0].text);

            view.CategoryDropdown.value = view.CategoryDropdown.options.FindIndex(o => o.text == "Year");
            // Year columns come newest first. Dive 1 is the only dive in the older year, so that
            // column totals 1 with a deepest dive of 18.2 m. The 42.5 m of dive 2 leads both the
            // whole log and the newer year.
            Assert.Equal(new[] { "Statistic", "All Dives", "2026", "2025" }, view.DiveLogStatisticsTable.columns.Select(c => c.header));
            Assert.Equal(new[] { "3", "2", "1" }, Row(view, "Total Dives").Select(Plain));
            Assert.Equal(new[] { "42.5 m", "42.5 m", "18.2 m" }, Row(view, "Deepest Dive").Select(Plain));

            // Dives 1 and 3 share one computer, so the Dive Computer category yields a single
            // column beside Statistic and All Dives. Both figures count only the two selected
            // dives, and both dives are at location Bay.
            _state.SelectedDives = new List<long> { _ids[0], _ids[2] };
            view.CategoryDropdown.value = view.CategoryDropdown.options.FindIndex(o => o.text == "Dive Computer");
            Assert.Equal("Dives Included: 2/3", view.NumberOfDivesText.text);
            var headers = view.DiveLogStatisticsTable.columns.Select(c => c.header).ToList();
            Assert.Equal(3, headers.Count);
            Assert.EndsWith("(My Computer)", headers[2]);
            Assert.Equal(new[] { "2", "2" }, Row(view, "Total Dives").Select(Plain));
            Assert.Equal(new[] { "Bay", "Bay" }, Row(view, "Most Visited Location").Select(Plain));
        }

        [Fact]
        public void MobileStatisticsOpenFromTheTabAsOneCardPerCategoryColumn()
        {
            // The card component is reached by its full type name through reflection. Its Text
            // fields are filled with child objects in the same way as the dive list's row
            // template.
            var cardType = typeof(MobileDiveLogStatisticsView).Assembly.GetType("Assets.Scripts.DiveLogStatistics.Mobile.StatCategoryView");
            var card = new GameObject("CardPrefab");
            var cardView = card.AddComponent(cardType);
            foreach (var field in cardType.GetFields().Where(f => f.FieldType == typeof(Text)))
            {
                var text = new GameObject(field.Name).AddComponent<Text>();
                text.transform.SetParent(card.transform);
                field.SetValue(cardView, text);
            }
            var screen = new GameObject("StatsWindow");
            var prefabs = screen.AddComponent<StatsMobileRenderPrefabPackage>();
            prefabs.StatsCategoryPrefab = card;
            prefabs.StatsCategoryParent = new GameObject("Cards").transform;
            var view = screen.AddComponent<MobileDiveLogStatisticsView>();
            view.StatsMobileRenderPrefabPackage = prefabs;
            var controller = new DiveLogStatisticsController();
            controller.Initialize(view, new MobileStatisticRowsFactory(), _store, _state);
            var navigation = new GameObject("Tabs").AddComponent<HomeNavigationControllerAOBT>();
            navigation.BottomIconButtons = Enumerable.Range(0, 5).Select(i => new GameObject("Tab" + i).AddComponent<MaterialButton>()).ToArray();
            navigation.BottomIconTexts = Enumerable.Range(0, 5).Select(i => new GameObject("Label" + i).AddComponent<Text>()).ToArray();
            navigation.StatsWindowController = screen.AddComponent<StatsWindowController>();
            navigation.Initialize(new GameObject("DiveList").AddComponent<DiveListPanelController>(), controller, null);
            // The screen starts hidden, so its being active later shows that the Stats tab opened
            // it.
            screen.SetActive(false);

            // Dives 2 and 3 are selected and grouped by location before the tab is pressed. The
            // frame loop is then advanced once before anything is read.
            _state.SelectedDives = new List<long> { _ids[1], _ids[2] };
            view.CategoryDropdown.value = view.CategoryDropdown.options.FindIndex(o => o.text == "Location");
            navigation.StatsButton.onClick.Invoke();
            FrameLoop.Tick();

            Assert.True(screen.activeSelf);
            // Cards are the direct, active children of the cards parent, each named after its
            // column.
            var cards = prefabs.StatsCategoryParent.gameObject.GetComponentsInChildren<Transform>(false)
                .Where(t => t.parent == prefabs.StatsCategoryParent).Select(t => t.gameObject).ToList();
            Assert.Equal(new[] { "All Locations", "Dahab", "Bay" }, cards.Select(g => g.name));
            // Reads a named Text field from the card component found among the card's active
            // behaviours.
            string Text(GameObject g, string field) => ((Text)cardType.GetField(field).GetValue(g.GetComponentsInChildren<MonoBehaviour>(false).First(c => c.GetType() == cardType))).text;
            // The all-locations card counts 2 selected of 3 dives. The Bay card shows 1 of 2,
            // since only dive 3 of its two dives is selected.
            Assert.Equal("2 of 3", Text(cards[0], "NumOfDivesSelectedText"));
            Assert.Equal("1 of 2", Text(cards[2], "NumOfDivesSelectedText"));
            Assert.StartsWith("Total Underwater Time\nDeepest Dive\n", Plain(Text(cards[2], "LabelText")));
            // The Bay values come from dive 3 alone: 1800 seconds shows as 30:00 and its depth as
            // 31.0 m.
            Assert.StartsWith("30:00\n31.0 m\n", Plain(Text(cards[2], "ValueText")));
        }
    }
}
