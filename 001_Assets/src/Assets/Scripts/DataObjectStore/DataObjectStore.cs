/*
 * Keyed object store filled by an injected importer; callers chain Initialize then Import, then
 * read values with Get. Import and lookup failures are logged and swallowed, not thrown.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.Extensions;
using UnityEngine;

namespace Assets.Scripts.DataObjectStore
{
    public class DataObjectStore
    {
        private IDataObjectStoreImporter _importer;
        
        /// <summary>
        /// Keyed by Type.ToString() full names; going through Convert lets a boxed int be read as
        /// float, or a stored 3.7 be read as int (4), where a plain unboxing cast would throw.
        /// </summary>
        static readonly Dictionary<string, Func<object,object>> TypeReturnMap = new Dictionary<string, Func<object, object>>
        {
            {"System.Byte",      (value)=>{return Convert.ToByte(value);} },
            {"System.Int32",     (value)=>{return Convert.ToInt32(value);} },
            {"System.Single",    (value)=>{return Convert.ToSingle(value);} },
            {"System.Double",    (value)=>{return Convert.ToDouble(value);} },
            {"System.Decimal",   (value)=>{return Convert.ToDecimal(value);} }
        };

        public DataObjectStore Initialize(IDataObjectStoreImporter importer)
        {
            _importer = importer;
            return this;
        }

        /// <summary>
        /// Clears first, so earlier entries never linger; if the importer throws midway, whatever
        /// it added before the failure stays.
        /// </summary>
        public DataObjectStore Import()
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

            return this;
        }

        /// <summary>
        /// A missing key, failed conversion or bad cast all raise SystemException subtypes, which
        /// are logged as warnings; default(T) then comes back, and without Contains it can't be
        /// told apart from a stored default.
        /// </summary>
        public T Get<T>(object key)
        {
            var type = typeof(T);
            string typestring = type.ToString();
            
            try
            {
                object o = _objects[key];

                if (TypeReturnMap.ContainsKey(typestring))
                {
                    return (T)TypeReturnMap[typestring](o);
                }
                return (T)o;

            }
            catch (SystemException e)
            {
                LogManager.Trace($"DataObjectStoreBase.Get:\nMap Error with Key[{key}]\n type[{type}]\nError [{e}]", LogManager.LOGLEVEL.WARNING);
            }

            return default(T);
        }

        public bool Contains(object key)
        {
            return _objects.ContainsKey(key);
        }

        public void Clear()
        {
            _objects.Clear();
        }

        public string Json => _objects.ToJson();


        protected readonly Dictionary<object, object> _objects = new Dictionary<object, object>();
    }
}
