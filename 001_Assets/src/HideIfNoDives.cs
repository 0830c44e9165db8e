/*
 * Deactivates its object while the local cache has no dive logs. When dives exist, it reactivates
 * the object only if autoShowIfThereAreDives is set and otherwise leaves its state unchanged.
 */
using Assets.Scripts.Persistence.LocalCache;
using Assets.Scripts.Persistence.LocalCache.SyncV2;

using UnityEngine;

public class HideIfNoDives : MonoBehaviour
{
    private ILocalCache _localCache;
    public bool autoShowIfThereAreDives;

    void Awake()
    {
        _localCache = LocalCacheToSyncableAdaptor.Instance;
        // The handler stays subscribed while the object is inactive, so a cache invalidation can
        // bring the object back; OnEnable alone cannot, since it never runs on an inactive object.
        _localCache.Invalidated += OnInvalidated;
    }

    private void OnInvalidated(object obj, object args)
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

    void OnEnable()
    {
        UpdateVisibility();
    }

    private void UpdateVisibility()
    {
        var diveLogs = _localCache.GetDiveLogList();
        if (diveLogs == null)
        {
            gameObject.SetActive(false);
        }
        else
        {
            if (diveLogs.Count == 0)
            {
                gameObject.SetActive(false);
            }
            else
            {
                if (autoShowIfThereAreDives)
                {
                    gameObject.SetActive(true);
                }
            }
        }
    }
}
