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
        /// The view's named fields that are unassigned get real objects as children of the view,
        /// named by the field, as the scene holds them: a GameObject field the object itself, any
        /// other the field's component on it. The blank placeholder each replaces goes.
        /// </summary>
        public static void Children(Component view, params string[] fields)
        {
            foreach (var name in fields)
            {
                var field = view.GetType().GetField(name);
                var blank = (Object)field.GetValue(view);
                if (blank != null) continue;
                Object.DestroyImmediate(blank is Component component ? component.gameObject : blank);
                var child = new GameObject(name);
                child.transform.SetParent(view.transform, false);
                field.SetValue(view, field.FieldType == typeof(GameObject) ? child : (object)child.AddComponent(field.FieldType));
            }
        }
    }
}
