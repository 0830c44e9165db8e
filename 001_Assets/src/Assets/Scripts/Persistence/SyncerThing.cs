using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.UI.Helpers;
using UnityEngine;

namespace Assets.Scripts.Persistence
{
    /// <summary>
    /// TValue must be comparable so that shared keys can keep the smaller value.
    /// </summary>
    public class SyncerThing<TKey, TValue> :
        IProgressProvider
        where TValue : IComparable<TValue>
    {
        public void Sync(Dictionary<TKey, TValue> lhs, Dictionary<TKey, TValue> rhs, Action<Dictionary<TKey, TValue>, IEnumerable<TKey>> OnSuccess)
        {
            // Returns at once; the merged map and remote keys arrive later through OnSuccess.
            TaskRunner.Instance.Run(SyncTask(lhs, rhs, OnSuccess), true);
        }

        /// <summary>
        /// This routine iterates through two maps of values and calculates which values need to be changed to ensure that both maps contain
        /// the same data. It will be a combination of the lesser of the two values existing in either map.
        /// </summary>
        private System.Collections.IEnumerator SyncTask(Dictionary<TKey, TValue> lhs, Dictionary<TKey, TValue> rhs, Action<Dictionary<TKey, TValue>, IEnumerable<TKey>> OnComplete)
        {
            var ret = new Dictionary<TKey, TValue>();
            var remoteKeys = new List<TKey>();

            // Union yields each key once, lhs keys first, so keys found in both maps are visited a
            // single time. An empty union skips the loop and OnComplete receives empty results.
            var iterableKeys = lhs.Keys.Union(rhs.Keys).ToList();
            var totalToIterate = iterableKeys.Count;
            var iteratedSoFar = 0;

            foreach (var k in iterableKeys)
            {
                var lhsContains = lhs.ContainsKey(k);
                var rhsContains = rhs.ContainsKey(k);

                if (lhsContains && !rhsContains)
                {
                    ret[k] = lhs[k];
                    EmitOnProgress(++iteratedSoFar, totalToIterate);
                    // Each key costs at least one frame, so 300 keys take about 300 frames before
                    // OnComplete runs.
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                if (!lhsContains && rhsContains)
                {
                    // Keys found only in rhs count as remote, as do shared keys where rhs holds
                    // the smaller value.
                    remoteKeys.Add(k);
                    ret[k] = rhs[k];
                    EmitOnProgress(++iteratedSoFar, totalToIterate);
                    yield return new WaitForEndOfFrame();
                    continue;
                }

                var lhsV = lhs[k];
                // On a tie the lhs value is kept, so only a strictly smaller rhs value is taken
                // and its key recorded as remote.
                if (lhsV.CompareTo(rhs[k]) > 0)
                {
                    remoteKeys.Add(k);
                    ret[k] = rhs[k];
                }
                else
                {
                    ret[k] = lhs[k];
                }

                EmitOnProgress(++iteratedSoFar, totalToIterate);
                yield return new WaitForEndOfFrame();
            }

            OnComplete(ret, remoteKeys);
        }

        /// <summary>
        /// Emit a progress event based on the values passed in. Expects the values passed in to be final - this method does not
        /// modify the values provided.
        /// </summary>
        private void EmitOnProgress(float numerator, float denominator)
        {
            // A zero denominator is skipped, so an empty sync raises no progress event and never
            // divides by zero.
            if(Progress != null && denominator != 0) Progress(this, new ProgressEvent
            {
                numerator = numerator,
                denominator = denominator,
                flavourtext = "SyncherThing"
            });
        }

        public event EventHandler<ProgressEvent> Progress;
    }

    public class SyncFailureReason
    {
        public string DeveloperMessage;
        public string UserMessage;
        public int Code;

        public override string ToString()
        {
            return DeveloperMessage + " (" + Code + ")";
        }
    }
}
