/*
 * Importer that loads each listed Resources path as a ScriptableBase, in array order, and lets it
 * fill the shared dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.DataObjectStore
{
    public class ScriptableObjectDataImporter : IDataObjectStoreImporter
    {
        private readonly string[] _resources;

        public ScriptableObjectDataImporter(string[] fileStrings)
        {
            _resources = fileStrings;
        }

        public void Import(Dictionary<object, object> storageObjects)
        {
            foreach (var resource in _resources)
            {
                Load(resource,storageObjects);
            }
        }
    

        private static void Load(string resource, Dictionary<object, object> storageObjects)
        {
            // Resources.Load returns null for a missing path; the next call then throws, and all
            // later resources in the array are skipped.
            var so = Resources.Load<ScriptableBase>(resource);
            so.DataStorePopulate(storageObjects);
        }
    }
}
