/*
 * Store variant that returns the derived type T from Initialize and Import for chaining, with
 * lookups done statically.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Extensions;
using UnityEngine;

namespace Assets.Scripts.DataObjectStore
{
    public class DataObjectStoreBase<T> where T : DataObjectStoreBase< T >
    {
        private IDataObjectStoreImporter _importer;

        public T Initialize(IDataObjectStoreImporter importer)
        {
            _importer = importer;
            return (T)this;
        }

        public T Import()
        {
            _objects.Clear();
            
            try
            {
                _importer.Import(_objects);

            }
            catch (Exception e)
            {
                LogManager.Trace("DataObjectStoreBase.Import: " + e.ToString(), LogManager.LOGLEVEL.ERROR);
            }

            return (T)this;
        }

        /// <summary>
        /// Static in a generic class, so each closed type T gets one dictionary, shared by all its
        /// instances and by Get and Json.
        /// </summary>
        protected static Dictionary<object, object> _objects = new Dictionary<object, object>();
        
        /// <summary>
        /// Any failure, such as a missing key or a wrong cast, is logged with the current keys as
        /// JSON, and default(T1) is returned.
        /// </summary>
        public static T1 Get<T1>(string key)
        {
            try
            {
                return (T1)_objects[key];
            }
            catch (Exception e)
            {
                LogManager.Trace($"DataObjectStoreBase.Get:\nKey[{key}]\nContains{_objects.Keys.ToJson()}\nError [{e}]", LogManager.LOGLEVEL.ERROR);
            }

            return default(T1);
        }

        public static string Json => _objects.ToJson();
    }
}
