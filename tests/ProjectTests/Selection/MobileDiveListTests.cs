/*
 * Drives the mobile dive list the way the app wires it up. It builds a MobileDiveList with a
 * hand-made scroll view and row template, then initialises a DiveListPanelController on the real
 * store and a SelectionState. It then exercises the sort dialog, row taps, the delete button and
 * the text filter. Rows are read back in screen order from the active DiveListItemView children,
 * so each assertion sees what a user would see.
 */
using System.Linq;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.DiveDetails;
using Assets.Scripts.UI.GUI.Mobile;
using Assets.Scripts.UI.ViewState;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace ProjectTests.Selection
{
    /// <summary>The mobile dive list (jobs A4, A5) as the composition root sets it up, on the real store.</summary>
    [Collection("Engine")]
    public class MobileDiveListTests
    {
        private readonly LocalCacheToSyncableAdaptor _store = TestDives.NewStore();
        private readonly SelectionState _state = new SelectionState();
        /// <summary>
        /// Holds the stored ids of dives 1, 2 and 3, in that order.
        /// </summary>
        private readonly long[] _ids;
        private readonly MobileDiveList _list;

        public MobileDiveListTests()
        {
            _ids = TestDives.AddThree(_store);
            _list = new GameObject("MobileDiveList").AddComponent<MobileDiveList>();
            // Rows() searches under the list's own object, so the scroll view and its content are
            // parented beneath it.
            var scroll = new GameObject("Scroll").AddComponent<ScrollRect>();
            scroll.transform.SetParent(_list.transform);
            scroll.content = (RectTransform)new GameObject("Content").transform;
            scroll.content.SetParent(scroll.transform);
            scroll.viewport = (RectTransform)new GameObject("Viewport").transform;
            scroll.viewport.sizeDelta = new Vector2(400, 1000);
            _list.ScrollRect = scroll;
            _list.DiveListItemGameObjectTemplate = RowTemplate();
        }

        /// <summary>The row prefab: a button with its texts as children.</summary>
        private static GameObject RowTemplate()
        {
            var row = new GameObject("DiveListItem");
            var view = row.AddComponent<DiveListItemView>();
            view.Button = row.AddComponent<Button>();
            // Every public Text field of the view gets its own child Text by reflection. Whichever
            // label the list writes to then exists, including any Text field added to the view
            // later.
            foreach (var field in typeof(DiveListItemView).GetFields().Where(f => f.FieldType == typeof(Text)))
            {
                var text = new GameObject(field.Name).AddComponent<Text>();
                text.transform.SetParent(row.transform);
                field.SetValue(view, text);
            }
            row.SetActive(false);
            return row;
        }

        private DiveListItemView[] Rows()
        {
            // Orders visible rows top to bottom: a higher local y is nearer the top, hence the
            // descending order.
            return _list.gameObject.GetComponentsInChildren<DiveListItemView>(false).OrderByDescending(v => v.transform.localPosition.y).ToArray();
        }

        private string Numbers()
        {
            return string.Join(",", Rows().Select(v => v.DiveNumberText.text));
        }

        private DiveListPanelController Panel()
        {
            var panel = new GameObject("DiveListPanel").AddComponent<DiveListPanelController>();
            panel.MobileDiveList = _list;
            panel.DetailsController = new GameObject("Details").AddComponent<MobileDetailsController>();
            panel.DetailsController.HeaderObject = new GameObject("Header");
            var details = panel.DetailsController;
            // Each of the six tank input fields gets a child Text named Units before Initialize
            // runs.
            foreach (var tankField in new[] { details.Tank1PressureStart_InputFieldData, details.Tank1PressureEnd_InputFieldData, details.Tank1AverageSac_InputFieldData,
                         details.Tank2PressureStart_InputFieldData, details.Tank2PressureEnd_InputFieldData, details.Tank2AverageSac_InputFieldData })
            {
                var units = new GameObject("Units");
                units.AddComponent<Text>();
                units.transform.SetParent(tankField.InputField.transform);
            }
            // Initialize fills the list at once; the first test reads rows straight after this
            // call.
            panel.Initialize(_store, _state);
            return panel;
        }

        [Fact]
        public void ShowsTheStoresDivesSortedReSortsFromTheDialogAndOpensATappedDive()
        {
            var panel = Panel();
            // NewStore set the sort to number descending, hence #3 comes first.
            Assert.Equal("#3,#2,#1", Numbers());
            Assert.Equal("2026-02-04 11:00 AM", Rows()[0].TopLeftText.text);

            panel.OnFilterButtonClicked();
            var sort = (DialogRadioList)DialogManager.showing.Last();
            // Item 3 of the sort dialog is depth descending. With depths of 42.5, 31.0 and 18.2 m,
            // the order becomes #2,#3,#1.
            sort.OnItemClick(3);
            sort.AffirmativeButtonClicked();
            Assert.Equal(Settings.SORT_SETTINGS.Depth_DESC, Settings.sortSetting);
            Assert.Equal("#2,#3,#1", Numbers());

            // Row index 1 is now dive #3, whose id is _ids[2].
            Rows()[1].Button.onClick.Invoke();
            Assert.Equal(new[] { _ids[2] }, _state.SelectedDives);
            Assert.True(panel.DetailsController.gameObject.activeSelf);
            Assert.Equal("Dive #3", panel.DetailsController.DiveInfoTitleHeader.text);
        }

        [Fact]
        public void TheDeleteButtonDeletesTheSelectedDivesFromTheStoreAndReturnsToTheList()
        {
            var panel = Panel();
            // The navigation is given five tab buttons and five labels before Initialize. The
            // delete button is told to reopen the dive list when it finishes.
            var navigation = new GameObject("Tabs").AddComponent<HomeNavigationControllerAOBT>();
            navigation.BottomIconButtons = Enumerable.Range(0, 5).Select(i => new GameObject("Tab" + i).AddComponent<MaterialButton>()).ToArray();
            navigation.BottomIconTexts = Enumerable.Range(0, 5).Select(i => new GameObject("Label" + i).AddComponent<Text>()).ToArray();
            navigation.Initialize(panel, new global::Assets.Scripts.DiveLogStatistics.Common.DiveLogStatisticsController(), null);
            navigation.DeleteDiveButton.Initialize(navigation.OpenDiveListWindow, _store);
            // Closing the panel first lets the later activeSelf check show that the delete
            // reopened it.
            panel.Close();

            _state.SelectedDives = new System.Collections.Generic.List<long> { _ids[0], _ids[2] };
            navigation.DeleteDiveButton.DeleteButton.onClick.Invoke();
            var question = (DialogAlert)DialogManager.showing.Last();
            Assert.Equal("Delete the 2 selected dives?", question.bodyText.text);
            // Dismissing deletes nothing and removes the dialog from DialogManager.showing, so the
            // second click leaves exactly one dialog there.
            question.DismissiveButtonClicked();
            Assert.Equal(3, _store.GetDiveLogList().Count);

            navigation.DeleteDiveButton.DeleteButton.onClick.Invoke();
            Assert.Single(DialogManager.showing);
            ((DialogAlert)DialogManager.showing.Last()).AffirmativeButtonClicked();
            // Reopen opens the store anew, so this checks that the deletion was written and not
            // just held by the adaptor.
            Assert.Equal(new[] { _ids[1] }, TestDives.Reopen().GetDiveLogList().Select(d => d.DiveID));
            Assert.Empty(_state.SelectedDives);
            Assert.True(panel.gameObject.activeSelf);
            Assert.Equal("#2", Numbers());
        }

        [Fact]
        public void TypingAFilterNarrowsTheListAndClearingRestoresIt()
        {
            Panel();
            // "bay" matches the location of dives 1 and 3, listed as #3,#1 under the
            // number-descending sort. An empty field shows all three again.
            var filter = new GameObject("Filter").AddComponent<FilterDivesByText>();
            filter.FilterInputField.text = "bay";
            filter.OnFilterChanged();
            Assert.Equal("#3,#1", Numbers());
            filter.FilterInputField.text = "";
            filter.OnFilterChanged();
            Assert.Equal("#3,#2,#1", Numbers());
        }
    }
}
