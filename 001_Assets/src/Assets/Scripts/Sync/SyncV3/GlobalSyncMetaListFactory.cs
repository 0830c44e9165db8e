using System.Collections.Generic;


namespace Assets.Scripts.Sync.SyncV3
{
    public class GlobalSyncMetaListFactory
    {
        /// <summary>
        /// Null lists count as empty. Ids in the first list must be unique, or Add throws
        /// ArgumentException; the second list may repeat ids, and the later newer entry wins.
        /// </summary>
        public static Dictionary<long, SyncV3Metadata> AssembleGlobalDictionary(List<SyncV3Metadata> metaDataList1, List<SyncV3Metadata> metaDataList2) {
            if (metaDataList1 == null) {
                metaDataList1 = new List<SyncV3Metadata>();
            }
            if (metaDataList2 == null) {
                metaDataList2 = new List<SyncV3Metadata>();
            }
            Dictionary<long, SyncV3Metadata> globalDictionary = new Dictionary<long, SyncV3Metadata>();

            // Put all of the references into the global dictionary
            foreach (SyncV3Metadata syncV3Metadata in metaDataList1) {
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

            return globalDictionary;
        }

        /// <summary>
        /// Builds the union of ids across the three maps; the bool value is always true, so only
        /// the keys carry meaning. None of the maps may be null.
        /// </summary>
        public static Dictionary<long, bool> GetUniqueGlobalIds(Dictionary<long, SyncV3Metadata> globalLogMetas, Dictionary<long, SyncV3Metadata> globalDetailMetas, Dictionary<long, SyncV3Metadata> globalDeleteMetas) {
            Dictionary<long, bool> uniqueIds = new Dictionary<long, bool>();
            foreach (long id in globalLogMetas.Keys) {
                uniqueIds[id] = true;
            }
            foreach (long id in globalDetailMetas.Keys) {
                uniqueIds[id] = true;
            }
            foreach (long id in globalDeleteMetas.Keys) {
                uniqueIds[id] = true;
            }
            return uniqueIds;
        }
    }
}
