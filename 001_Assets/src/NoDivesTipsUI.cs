/*
 * Shows this tip panel only when the dive log list under the current filter is empty. It picks the
 * tip text by whether any dives exist at all and whether the last active user is a guest.
 * Initialize stores the cache, profiles and selection state, and subscribes to cache invalidation,
 * filter changes and profile switches. Each of these events re-evaluates the view, so Initialize
 * must run before the panel can update.
 */
using Assets.Scripts;
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Profile;
using Assets.Scripts.UI.ViewState;
using UnityEngine;
using UnityEngine.UI;

public class NoDivesTipsUI : MonoBehaviour
{
    private ILocalCache _localCache;
    private UserProfiles _userProfiles;
    private SelectionState _selectionState;

    public Text TipText;


    public void Initialize(ILocalCache localCache, UserProfiles userProfiles, SelectionState selectionState, ProfileController profileController)
    {
        _localCache = localCache;
        _userProfiles = userProfiles;
        _selectionState = selectionState;

        // Each Initialize call adds another set of handlers to these events; OnDestroy removes them.
        _localCache.Invalidated += OnInvalidated;

        selectionState.OnFilterChanged += OnFilterChanged;

        ProfileController.OnProfileSwitch += OnProfileSwitch;

        UpdateViewState();
    }

    void OnDestroy()
    {
        // Handlers exist only once Initialize has set the cache, so a component that was never
        // initialized skips unsubscribing.
        if (_localCache != null)
        {
            _localCache.Invalidated -= OnInvalidated;
            _selectionState.OnFilterChanged -= OnFilterChanged;
            ProfileController.OnProfileSwitch -= OnProfileSwitch;
        }
    }

    private void OnInvalidated(object sender, InvalidateEvent<long> args)
    {
        UpdateViewState();
    }

    private void OnFilterChanged(System.Func<DiveLog, bool> filter)
    {
        UpdateViewState();
    }

    private void OnProfileSwitch(object sender, ProfileController.ProfileSwitchEvent args)
    {
        UpdateViewState();
    }

    void UpdateViewState()
    {
        // If there are no dives, show a helpful tip
        gameObject.SetActive(_localCache.GetDiveLogList(_selectionState.CurrentFilter).Count == 0);

        // This is the unfiltered count: dives exist, but the current filter hides them all.
        if (_localCache.GetDiveLogList(null).Count > 0)
        {
            TipText.text = "I can't see any\n dives...";
        }
        else if (_userProfiles.GetLastActiveUser().IsGuest)
        {
            TipText.text = "Press Profile\n to log in.";
        }
        else
        {
            TipText.text = "Press Connect\n to download\n dives.";
        }
    }
}
