/*
 * Imports a dictionary of storage objects into the data object store.
 */
using System.Collections.Generic;

namespace Assets.Scripts.DataObjectStore
{
    public interface IDataObjectStoreImporter
    {
        void Import(Dictionary<object, object> storageObjects);
    }
}
