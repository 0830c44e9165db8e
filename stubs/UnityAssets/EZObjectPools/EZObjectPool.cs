// Stand-in for the EZObjectPools asset package: a pool of inactive copies of a template object,
// handed out one at a time and returned by deactivating them.
using System.Collections.Generic;
using UnityEngine;

namespace EZObjectPools
{
    public class EZObjectPool : MonoBehaviour
    {
        public GameObject Template;
        public int PoolSize;
        public bool AutoResize;
        public List<GameObject> ObjectList = new List<GameObject>();

        /// <summary>Makes a pool object holding the settings; the copies come with InstantiatePool
        /// (or at once when instantiateImmediate is set). A shared pool is not looked up by name:
        /// each call makes its own.</summary>
        public static EZObjectPool CreateObjectPool(GameObject template, string name, int size, bool autoResize, bool instantiateImmediate, bool shared)
        {
            var pool = new GameObject("EZObjectPool " + name).AddComponent<EZObjectPool>();
            pool.Template = template;
            pool.PoolSize = size;
            pool.AutoResize = autoResize;
            if (instantiateImmediate) pool.InstantiatePool();
            return pool;
        }

        /// <summary>Fills the pool up to its size with inactive copies of the template.</summary>
        public void InstantiatePool()
        {
            while (ObjectList.Count < PoolSize) NewObject();
        }

        /// <summary>Activates a free copy at the position; grows the pool if all are out and it may
        /// resize, else returns false.</summary>
        public bool TryGetNextObject(Vector3 position, Quaternion rotation, out GameObject obj)
        {
            obj = ObjectList.Find(o => !o.activeSelf);
            if (obj == null && AutoResize) obj = NewObject();
            if (obj == null) return false;
            obj.transform.position = position;
            obj.SetActive(true);
            return true;
        }

        private GameObject NewObject()
        {
            var copy = Instantiate(Template);
            copy.SetActive(false);
            copy.transform.SetParent(transform);
            var pooled = copy.GetComponent<PooledObject>();
            if (pooled != null) pooled.ParentPool = this;
            ObjectList.Add(copy);
            return copy;
        }
    }

    /// <summary>A script on a pooled copy; it knows its pool to return to.</summary>
    public class PooledObject : MonoBehaviour
    {
        public EZObjectPool ParentPool;
    }
}
