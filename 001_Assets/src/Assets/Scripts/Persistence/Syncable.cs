using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Helpers;
using UnityEngine;

namespace Assets.Scripts.Persistence
{
    /// <summary>
    /// Items by key plus the keys deleted and when. Sync merges another syncable into this one over
    /// several frames, with SyncerThing's rule: a key only the other holds is taken, a key both
    /// hold keeps this side's value unless the other's was modified strictly later, and a delete
    /// (the later one where both deleted) removes an item last modified before it. onSuccess gets the
    /// keys whose value changed here and the keys deleted here.
    /// </summary>
    public class Syncable<K, V> : IProgressProvider where V : IDateTimeProvider
    {
        public Dictionary<K, V> items = new Dictionary<K, V>();
        public Dictionary<K, DateTime> deleteList = new Dictionary<K, DateTime>();

        public event EventHandler<ProgressEvent> Progress;

        public virtual void AddOrUpdate(K key, V value)
        {
            items[key] = value;
            deleteList.Remove(key);
        }

        public virtual void Delete(K key, DateTime? asOf = null)
        {
            items.Remove(key);
            deleteList[key] = asOf ?? DateTime.UtcNow;
        }

        public virtual void Sync(Syncable<K, V> rhs, Action<IEnumerable<K>, IEnumerable<K>> onSuccess,
            Action<SyncFailureReason> onFailure)
        {
            TaskRunner.Instance.Run(SyncTask(rhs, onSuccess), true);
        }

        private System.Collections.IEnumerator SyncTask(Syncable<K, V> rhs, Action<IEnumerable<K>, IEnumerable<K>> onSuccess)
        {
            var changed = new List<K>();
            var rhsKeys = rhs.items.Keys.ToList();
            for (var i = 0; i < rhsKeys.Count; i++)
            {
                var key = rhsKeys[i];
                var theirs = rhs.items[key];
                if (!items.TryGetValue(key, out var ours) || ours.LastModified() < theirs.LastModified())
                {
                    items[key] = theirs;
                    changed.Add(key);
                }

                OnProgress(this, new ProgressEvent { numerator = i + 1, denominator = rhsKeys.Count, flavourtext = "Syncable:Item:" });
                yield return new WaitForEndOfFrame();
            }

            var deleted = new List<K>();
            var deleteKeys = deleteList.Keys.Union(rhs.deleteList.Keys).ToList();
            for (var i = 0; i < deleteKeys.Count; i++)
            {
                var key = deleteKeys[i];
                deleteList.TryGetValue(key, out var ourTime);
                rhs.deleteList.TryGetValue(key, out var theirTime);
                var deletedAsOf = ourTime > theirTime ? ourTime : theirTime;
                deleteList[key] = deletedAsOf;
                if (items.TryGetValue(key, out var item) && item.LastModified() < deletedAsOf)
                {
                    items.Remove(key);
                    changed.Remove(key);
                    deleted.Add(key);
                }

                OnProgress(this, new ProgressEvent { numerator = i + 1, denominator = deleteKeys.Count, flavourtext = "Syncable:Delete:" });
                yield return new WaitForEndOfFrame();
            }

            onSuccess(changed, deleted);
        }

        protected void OnProgress(object sender, ProgressEvent progressEvent)
        {
            Progress?.Invoke(sender, progressEvent);
        }
    }
}
