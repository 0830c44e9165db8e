using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using Assets.Scripts.UI.ViewState;
using MaterialUI;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI.GUI.Mobile
{
    /// <summary>
    /// The mobile delete button: after the user confirms, it deletes the selected dives from the
    /// local store, clears the selection and calls back (the navigation returns to the dive list).
    /// </summary>
    public class DeleteDivesUIMobile : MonoBehaviour
    {
        public const string DELETE_STRING = "DELETE";
        public const string CANCEL_STRING = "CANCEL";
        public const string DELETE_TITLE_STRING = "Delete Dives";

        public Button DeleteButton;

        private Action _onDivesDeleted;
        private ILocalCache _localCache;
        private bool _listening;

        /// <summary>
        /// Without a store the app-wide local cache (LocalCacheToSyncableAdaptor.Instance) is used.
        /// Calling it again replaces the callback and the store.
        /// </summary>
        public void Initialize(Action onDivesDeleted, ILocalCache localCache = null)
        {
            if (!_listening)
            {
                DeleteButton.onClick.AddListener(OnDeleteClicked);
                _listening = true;
            }

            _onDivesDeleted = onDivesDeleted;
            _localCache = localCache;
        }

        /// <summary>
        /// Asks before deleting; with nothing selected there is nothing to ask.
        /// </summary>
        public void OnDeleteClicked()
        {
            var selectedDives = SelectionState.Instance.SelectedDives.ToList();
            if (selectedDives.Count == 0)
            {
                return;
            }

            var question = selectedDives.Count == 1 ? "Delete the selected dive?" : "Delete the " + selectedDives.Count + " selected dives?";
            DialogManager.ShowAlert(question, () => DeleteDives(selectedDives), DELETE_STRING, DELETE_TITLE_STRING, null, () => { }, CANCEL_STRING);
        }

        private void DeleteDives(List<long> diveIds)
        {
#pragma warning disable 618
            var localCache = _localCache ?? LocalCacheToSyncableAdaptor.Instance;
#pragma warning restore 618
            localCache.Delete(diveIds);
            SelectionState.Instance.ClearSelectedDives();
            _onDivesDeleted?.Invoke();
        }
    }
}
