using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts.Sync.SyncV3
{
    public class SyncRuleExecutor {

        /// <summary>
        /// Uses the same merge rules as AssembleGlobalDictionary: duplicate ids in the first list
        /// throw, and the second list replaces an entry only when it is strictly newer.
        /// </summary>
        public static SyncRulesExecutionResult ExecuteSyncRules (List<SyncV3Metadata> metaDataList1, List<SyncV3Metadata> metaDataList2) {
            if (metaDataList1 == null) {
                metaDataList1 = new List<SyncV3Metadata>();
            }
            if (metaDataList2 == null) {
                metaDataList2 = new List<SyncV3Metadata>();
            }
            var globalDictionary = new Dictionary<long, SyncV3Metadata>();

            // Put all of the references into the global dictionary
            foreach (SyncV3Metadata syncV3Metadata in metaDataList1)
            {
                globalDictionary.Add(syncV3Metadata.Id, syncV3Metadata);
            }

            //Go through the remote list. Add if it's new; replace the value in the dictionary if it already exists unless there is a conflict (with an earlier time).
            foreach (SyncV3Metadata syncMetaRemote in metaDataList2) {
                if (!globalDictionary.ContainsKey(syncMetaRemote.Id)) {
                    globalDictionary.Add(syncMetaRemote.Id, syncMetaRemote);
                } else {
                    SyncV3Metadata overwriteTarget = globalDictionary[syncMetaRemote.Id];
                    //Don't overwrite if it's the same file. Or if this is the more recent file
                    if (!overwriteTarget.Equals(syncMetaRemote) && overwriteTarget.LastModifiedServerTime < syncMetaRemote.LastModifiedServerTime) {
                        globalDictionary[syncMetaRemote.Id] = syncMetaRemote;
                    }
                }
            }

            // Except compares by Equals and GetHashCode on SyncV3Metadata, so an entry equal in
            // every field counts as present. Example: list1 holds id 5 at 10:00 and list2 holds id
            // 5 at 11:00; the merged entry is the 11:00 one, which goes only into
            // ChangesToBeMadeToList1.
            var globalList = globalDictionary.Values.ToList();

            // Except also removes duplicates, so each result holds an entry at most once.
            return new SyncRulesExecutionResult {
                ChangesToBeMadeToList1 = globalList.Except(metaDataList1).ToList(),
                ChangesToBeMadeToList2 = globalList.Except(metaDataList2).ToList()
            };
        }

        public class SyncRulesExecutionResult {
            public List<SyncV3Metadata> ChangesToBeMadeToList1;
            public List<SyncV3Metadata> ChangesToBeMadeToList2;
        }
    }
}
