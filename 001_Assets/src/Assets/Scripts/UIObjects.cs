using System.Reflection;
using UnityEngine;

namespace Assets.Scripts
{
    /// <summary>
    /// The UI builders' views, in place of the scene's objects: a new object with the view on it
    /// (the view's own unassigned fields get the engine's blank placeholders).
    /// </summary>
    internal static class UIObjects
    {
        public static T Create<T>(ref T field, string name = null) where T : Component
        {
            if (field == null)
            {
                field = new GameObject(name ?? typeof(T).Name).AddComponent<T>();
            }
            return field;
        }

        /// <summary>
        /// An unassigned view field gets the view its owner requires on the same object, as the
        /// scene assigns it.
        /// </summary>
        public static void Join<T>(ref T field, Component owner) where T : Component
        {
            if (!field)
            {
                field = owner.GetComponent<T>();
            }
        }

        /// <summary>
        /// The view's named serialized fields get real objects as its children, as its prefab holds
        /// them: a child named by the field, with a component of the field's type. Assigned fields
        /// keep theirs; the blank placeholder each replaces goes. Returns the fields' objects in the
        /// order named.
        /// </summary>
        public static Component[] Children(Component view, params string[] fields)
        {
            var objects = new Component[fields.Length];
            for (var i = 0; i < fields.Length; i++)
            {
                var field = view.GetType().GetField(fields[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                objects[i] = (Component)field.GetValue(view);
                if (!objects[i])
                {
                    Object.DestroyImmediate(objects[i]?.gameObject);
                    var child = new GameObject(fields[i]);
                    child.transform.SetParent(view.transform, false);
                    objects[i] = child.AddComponent(field.FieldType);
                    field.SetValue(view, objects[i]);
                }
            }
            return objects;
        }
    }
}
