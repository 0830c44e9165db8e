/*
 * Dims and disables its button while the shared local cache holds no dive logs. It checks again
 * whenever the object is enabled and whenever the cache raises Invalidated.
 */
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
[RequireComponent(typeof(Button))]
public class DisableIfNoDives : MonoBehaviour
{
    private ILocalCache _localCache;

    private void Awake()
    {
        _localCache = LocalCacheToSyncableAdaptor.Instance;
        // Subscribed in Awake and removed in OnDestroy, so the button keeps tracking the cache
        // even while the object is inactive.
        _localCache.Invalidated += OnCacheInvalidated;
    }

    private void OnDestroy()
    {
        _localCache.Invalidated -= OnCacheInvalidated;
    }

    private void OnCacheInvalidated(object obj, object args)
    {
        FadeDiveListButtonWhenNoDivesPresent();
    }

    private void OnEnable()
    {
        FadeDiveListButtonWhenNoDivesPresent();
    }

    private void FadeDiveListButtonWhenNoDivesPresent()
    {
        var diveLogs = _localCache.GetDiveLogList();
        if (diveLogs == null)
        {
            ToggleItems(false);
        }
        else
        {
            if (diveLogs.Count == 0)
            {
                ToggleItems(false);
            }
            else
            {
                ToggleItems(true);
            }
        }
    }

    private void ToggleItems(bool setEnabled)
    {
        // The disabled state is half transparency plus a button that can't be clicked; a null list
        // counts as empty.
        GetComponent<CanvasGroup>().alpha = setEnabled ? 1 : 0.5f;
        GetComponent<Button>().interactable = setEnabled;
    }
}
