// Stand-in for the engine's object model: Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform and ScriptableObject. Objects live until destroyed; `== null` and the
// bool conversion are true once destroyed, and for the placeholders of unassigned fields. The lifecycle messages are sent by FrameLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool IsDestroyed;
        internal bool IsPlaceholder;

        public string name
        {
            get { return this is Component c ? c.gameObject.name : _name; }
            set { if (this is Component c) c.gameObject.name = value; else _name = value; }
        }

        /// <summary>Removes the object at the end of the current frame.</summary>
        public static void Destroy(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.IsDestroyed) FrameLoop.DestroyLater(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!ReferenceEquals(obj, null) && !obj.IsDestroyed) FrameLoop.DestroyNow(obj);
        }

        /// <summary>Copies the game object (with its children and components) that holds the original;
        /// references inside the copied hierarchy point at the copies.</summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            if (ReferenceEquals(original, null) || original.IsDestroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            return (T)FrameLoop.Clone(original);
        }

        /// <summary>The live components of the type on every game object, placeholders included
        /// (they stand for the scene's objects), in creation order.</summary>
        public static Object[] FindObjectsOfType(Type type)
        {
            return FrameLoop.AllComponents().Where(type.IsInstanceOfType).ToArray();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return FrameLoop.AllComponents().OfType<T>().ToArray();
        }

        /// <summary>Destroyed objects and the placeholders of unassigned fields count as null.</summary>
        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.IsDestroyed || o.IsPlaceholder;
        }

        public static implicit operator bool(Object exists)
        {
            return !IsNull(exists);
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Object o ? this == o : other == null && IsNull(this);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();
        internal bool ActiveSelf = true;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            transform = new RectTransform();
            transform.gameObject = this;
            Components.Add(transform);
            FrameLoop.Register(this);
        }

        /// <summary>Every object gets a RectTransform, as UI objects do.</summary>
        public Transform transform { get; }

        public bool activeSelf
        {
            get { return ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get { return ActiveSelf && !IsDestroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (value != ActiveSelf) FrameLoop.ChangeActive(this, () => ActiveSelf = value);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return transform;
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(require.m_Type0) is null) AddComponent(require.m_Type0);
            }
            var component = FrameLoop.Create(type);
            component.gameObject = this;
            Components.Add(component);
            FrameLoop.FillPlaceholders(component);
            if (activeInHierarchy) FrameLoop.Awaken(component);
            return component;
        }

        internal Component GetComponent(Type type)
        {
            return Components.Find(c => type.IsInstanceOfType(c) && !c.IsDestroyed);
        }

        public T GetComponent<T>()
        {
            foreach (var c in Components) if (c is T found && !c.IsDestroyed) return found;
            return default(T);
        }

        /// <summary>
        /// Each object up the parent chain is searched whether it is active or not, unlike Unity,
        /// which by default passes over inactive game objects.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (var t = transform; !(t is null); t = t.parent)
            {
                var found = t.gameObject.GetComponent<T>();
                if (found != null) return found;
            }
            return default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = new List<T>();
            CollectInChildren(found, includeInactive);
            return found.ToArray();
        }

        internal void CollectInChildren<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in Components) if (c is T t && !c.IsDestroyed) found.Add(t);
            foreach (var child in transform.Children) child.gameObject.CollectInChildren(found, includeInactive);
        }
    }

    public abstract class Component : Object
    {
        internal bool Awoken;
        internal bool Started;

        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            var found = new List<T>();
            gameObject.CollectInChildren(found, false);
            return found.Count > 0 ? found[0] : default(T);
        }

        public T GetComponentInParent<T>()
        {
            return gameObject.GetComponentInParent<T>();
        }
    }

    public abstract class Behaviour : Component
    {
        [SerializeField] private bool _enabled = true;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (value == _enabled) return;
                _enabled = value;
                if (Awoken && gameObject.activeInHierarchy) FrameLoop.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled
        {
            get { return _enabled && !IsDestroyed && gameObject.activeInHierarchy; }
        }
    }

    public abstract class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield now and continues it each frame while the
        /// game object stays active.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            return FrameLoop.StartCoroutine(this, routine);
        }
    }

    public abstract class ScriptableObject : Object
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        /// <summary>World position: the parents' positions plus the local one (no rotation or scale).</summary>
        public Vector3 position
        {
            get
            {
                var p = _parent is null ? Vector3.zero : _parent.position;
                return new Vector3(p.x + localPosition.x, p.y + localPosition.y, p.z + localPosition.z);
            }
            set
            {
                var p = _parent is null ? Vector3.zero : _parent.position;
                localPosition = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z);
            }
        }

        public Transform parent
        {
            get { return _parent; }
            set { SetParent(value); }
        }

        public void SetParent(Transform parent, bool worldPositionStays = true)
        {
            if (ReferenceEquals(parent, _parent)) return;
            var world = position;
            FrameLoop.ChangeActive(gameObject, () =>
            {
                _parent?.Children.RemoveAll(t => ReferenceEquals(t, this));
                _parent = parent;
                parent?.Children.Add(this);
            });
            if (worldPositionStays) position = world;
        }

        /// <summary>
        /// A transform without a parent stays where it is in this stub, unlike Unity, which moves a
        /// root object to the end of the scene's root order.
        /// </summary>
        public void SetAsLastSibling()
        {
            if (_parent is null) return;
            _parent.Children.RemoveAll(t => ReferenceEquals(t, this));
            _parent.Children.Add(this);
        }

        /// <summary>
        /// Only the world position is subtracted, so rotation and scale are ignored, unlike Unity,
        /// which applies the inverse of the whole transform; for example, a point at (5, 3, 0)
        /// under a transform at (2, 1, 0) gives (3, 2, 0) whatever the scale.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var p = position;
            return new Vector3(point.x - p.x, point.y - p.y, point.z - p.z);
        }
    }

    /// <summary>Anchors sit together at the parent's centre, so the anchored position is the local one
    /// and the size is sizeDelta; the pivot is the centre.</summary>
    public sealed class RectTransform : Transform
    {
        /// <summary>
        /// anchorMin is only stored and nothing in this stub reads it, unlike Unity, where moving
        /// the anchors changes the rectangle and what the anchored position is measured from.
        /// </summary>
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        public Vector2 anchoredPosition
        {
            get { return localPosition; }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Rect rect
        {
            get { return new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y); }
        }

        /// <summary>The lower left corner relative to the anchors; setting it keeps the upper right
        /// corner where it is.</summary>
        public Vector2 offsetMin
        {
            get { return new Vector2(localPosition.x - sizeDelta.x / 2f, localPosition.y - sizeDelta.y / 2f); }
            set { SetCorners(value, offsetMax); }
        }

        /// <summary>The upper right corner relative to the anchors; setting it keeps the lower left
        /// corner where it is.</summary>
        public Vector2 offsetMax
        {
            get { return new Vector2(localPosition.x + sizeDelta.x / 2f, localPosition.y + sizeDelta.y / 2f); }
            set { SetCorners(offsetMin, value); }
        }

        private void SetCorners(Vector2 min, Vector2 max)
        {
            sizeDelta = new Vector2(max.x - min.x, max.y - min.y);
            localPosition = new Vector3((min.x + max.x) / 2f, (min.y + max.y) / 2f, localPosition.z);
        }
    }
}
