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
    }
}
