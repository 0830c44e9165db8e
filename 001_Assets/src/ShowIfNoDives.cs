/*
 * Activates its object while the local cache has no dive logs or returns null, checking again on
 * enable and on each cache invalidation. It never deactivates itself, so once shown it stays
 * active even after dives appear.
 */
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;

using UnityEngine;

public class ShowIfNoDives : MonoBehaviour
{

    private ILocalCache _localCache;
    public bool autoShowIfThereAreDives;
    
    void Awake()
    {
        _localCache = LocalCacheToSyncableAdaptor.Instance;
        // Subscribing in Awake keeps the check running while the object is inactive, which is how
        // the object can appear.
        _localCache.Invalidated += OnCacheInvalidated;
    }

    private void OnCacheInvalidated(object obj, System.EventArgs args)
    {
        ShowObject();
    }

    void OnDestroy()
    {
        if (_localCache != null)
        {
            _localCache.Invalidated -= OnCacheInvalidated;
        }
    }

    void OnEnable()
    {
        ShowObject();
    }

    private void ShowObject()
    {
        var diveLogs = _localCache.GetDiveLogList();
        if (diveLogs == null)
        {
            gameObject.SetActive(true);
        }
        else
        {
            if (diveLogs.Count == 0)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
