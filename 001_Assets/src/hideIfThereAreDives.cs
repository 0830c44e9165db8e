/*
 * Keeps its object active while the local cache has no dive logs or returns null, and inactive
 * once any exist. It checks in Awake, on enable and on each cache invalidation.
 */
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;

using UnityEngine;

public class hideIfThereAreDives : MonoBehaviour
{
    private ILocalCache _localCache;

    void Awake()
    {
        _localCache = LocalCacheToSyncableAdaptor.Instance;
        // The subscription outlives deactivation, so the object can become active again when the
        // dives are removed.
        _localCache.Invalidated += OnInvalidated;
        UpdateVisibility();
    }


    void OnEnable()
    {
        UpdateVisibility();
    }

    void OnDestroy()
    {
        if (_localCache != null)
        {
            _localCache.Invalidated -= OnInvalidated;
        }
    }

    private void OnInvalidated(object obj, System.EventArgs args)
    {
        UpdateVisibility();
    }

    private void UpdateVisibility()
    {
        var diveLogs = _localCache.GetDiveLogList();
        if (diveLogs == null ||
            diveLogs != null && diveLogs.Count == 0)
        {
            gameObject.SetActive(true);
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

}
