using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.GUI.Mobile;
using Assets.Scripts.UI.ViewState;
using MaterialUI;
using UnityEngine;
using Xunit;

namespace ProjectTests.Selection
{
    /// <summary>The mobile delete button (part of job A4) on the real store.</summary>
    [Collection("Engine")]
    public class MobileDeleteDivesTests
    {
        [Fact]
        public void DeletesTheSelectedDivesFromTheStoreOnceTheUserConfirms()
        {
            var store = TestDives.NewStore();
            var ids = TestDives.AddThree(store);
            var state = new SelectionState();
            var returned = 0;
            var delete = new GameObject("Delete").AddComponent<DeleteDivesUIMobile>();
            delete.Initialize(() => returned++, store);

            state.SelectedDives = new List<long> { ids[0], ids[2] };
            delete.DeleteButton.onClick.Invoke();
            var question = (DialogAlert)DialogManager.showing.Last();
            Assert.Equal("Delete the 2 selected dives?", question.bodyText.text);
            question.DismissiveButtonClicked();
            Assert.Equal(3, store.GetDiveLogList().Count);

            delete.DeleteButton.onClick.Invoke();
            ((DialogAlert)DialogManager.showing.Last()).AffirmativeButtonClicked();
            Assert.Equal(new[] { ids[1] }, store.GetDiveLogList().Select(d => d.DiveID));
            Assert.Equal(new[] { ids[1] }, TestDives.Reopen().GetDiveLogList().Select(d => d.DiveID));
            Assert.Empty(state.SelectedDives);
            Assert.Equal(1, returned);
        }
    }
}
