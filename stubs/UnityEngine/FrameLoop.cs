// Stand-in for the engine's player loop, which hosts the scripts: FrameLoop.Tick() runs one frame
// (Start before the first Update, Update, coroutines, end-of-frame coroutines, pending destroys);
// the host program and the tests call it. As in the engine, the ticking thread's synchronization
// context runs the code after an await on that thread, in the next frame. Also Time, coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class FrameLoop
    {
        private static readonly List<GameObject> _objects = new List<GameObject>();
        private static readonly List<Object> _pendingDestroy = new List<Object>();
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        private static readonly Dictionary<(Type, string), MethodInfo> _messages = new Dictionary<(Type, string), MethodInfo>();
        private static readonly Stack<Type> _filling = new Stack<Type>();
        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static readonly LoopContext _context = new LoopContext();

        public static int FrameCount { get; private set; }

        /// <summary>True once Application.Quit went through; the host stops ticking.</summary>
        public static bool HasQuit { get; private set; }

        /// <summary>The window has the focus: given once, at the end of the first frame.</summary>
        private static bool _focused;

        /// <summary>Runs one frame with the real time passed since the previous one (at most 1/3 s).</summary>
        public static void Tick()
        {
            var elapsed = (float)_clock.Elapsed.TotalSeconds;
            _clock.Restart();
            Tick(Math.Min(elapsed, 1f / 3f));
        }

        /// <summary>Runs one frame that lasts deltaTime seconds.</summary>
        public static void Tick(float deltaTime)
        {
            if (SynchronizationContext.Current != _context) SynchronizationContext.SetSynchronizationContext(_context);
            FrameCount++;
            Time.Advance(deltaTime);
            _context.RunPosted();
            var behaviours = _objects.Where(o => o.activeInHierarchy).SelectMany(o => o.Components).OfType<Behaviour>().ToList();
            foreach (var b in behaviours.Where(b => !b.Started && b.isActiveAndEnabled))
            {
                b.Started = true;
                if (Send(b, "Start") is IEnumerator routine && b is MonoBehaviour mb) mb.StartCoroutine(routine);
            }
            foreach (var b in behaviours.Where(b => b.Started && b.isActiveAndEnabled)) Send(b, "Update");
            foreach (var co in _coroutines.ToList().Where(c => !c.EndOfFrame && c.Ready && _coroutines.Contains(c))) Step(co);
            foreach (var co in _coroutines.ToList().Where(c => c.EndOfFrame && _coroutines.Contains(c)))
            {
                co.EndOfFrame = false;
                Step(co);
            }
            if (!_focused)
            {
                _focused = true;
                foreach (var b in behaviours.Where(b => b.Started && b.isActiveAndEnabled)) Send(b, "OnApplicationFocus", true);
            }
            foreach (var o in _pendingDestroy.ToList()) DestroyNow(o);
            _pendingDestroy.Clear();
            Input.EndFrame();
        }

        /// <summary>Quits as Application.Quit does: asks wantsToQuit, sends OnApplicationQuit, saves
        /// the PlayerPrefs and destroys every object.</summary>
        internal static void Quit()
        {
            if (Application.QuitRefused()) return;
            foreach (var c in _objects.ToList().Where(o => o.activeInHierarchy).SelectMany(o => o.Components).ToList())
            {
                if (c.Awoken) Send(c, "OnApplicationQuit");
            }
            PlayerPrefs.Save();
            HasQuit = true;
            DestroyAll();
        }

        /// <summary>Starts afresh, as a new run of the program: destroys every object, stops every
        /// coroutine, forgets the quit handlers, sets the time to zero and loads the PlayerPrefs again from
        /// their file.</summary>
        public static void Reset()
        {
            DestroyAll();
            _coroutines.Clear();
            _pendingDestroy.Clear();
            _context.Clear();
            FrameCount = 0;
            HasQuit = false;
            _focused = false;
            Time.Reset();
            Input.EndFrame();
            PlayerPrefs.Unload();
            Application.ForgetQuitHandlers();
        }

        private static void DestroyAll()
        {
            foreach (var o in _objects.Where(o => o.transform.parent is null).ToList()) DestroyNow(o);
        }

        /// <summary>A new component of the type; one whose class has only constructors with
        /// arguments is made without them, as the engine does (its base classes' initializers run).</summary>
        internal static Component Create(Type type)
        {
            var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            if (type.GetConstructor(flags, null, Type.EmptyTypes, null) != null) return (Component)Activator.CreateInstance(type, true);
            var component = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            var baseType = type.BaseType;
            while (baseType.GetConstructor(flags, null, Type.EmptyTypes, null) == null) baseType = baseType.BaseType;
            baseType.GetConstructor(flags, null, Type.EmptyTypes, null).Invoke(component, null);
            return (Component)component;
        }

        internal static IEnumerable<Component> AllComponents()
        {
            return _objects.ToList().SelectMany(o => o.Components).Where(c => !c.IsDestroyed).ToList();
        }

        /// <summary>The saved fields of the component's type (see SerializedFields), by name.</summary>
        internal static FieldInfo SerializedField(Type type, string name)
        {
            return SerializedFields(type).FirstOrDefault(f => f.Name == name);
        }

        internal static void Register(GameObject gameObject)
        {
            _objects.Add(gameObject);
        }

        /// <summary>Calls the named message method (any access) of the component, if it has one;
        /// an exception is logged, as the engine does.</summary>
        internal static object Send(Component component, string message, params object[] args)
        {
            var type = component.GetType();
            if (!_messages.TryGetValue((type, message), out var method))
            {
                var types = args.Select(a => a.GetType()).ToArray();
                for (var t = type; method == null && t != null; t = t.BaseType)
                {
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, types, null);
                }
                _messages[(type, message)] = method;
            }
            try
            {
                return method?.Invoke(component, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                return null;
            }
        }

        /// <summary>Awake once, then OnEnable when enabled: for a component that is added to, or
        /// becomes part of, an active hierarchy.</summary>
        internal static void Awaken(Component component)
        {
            if (!component.Awoken)
            {
                component.Awoken = true;
                Send(component, "Awake");
            }
            if (component is Behaviour b && b.isActiveAndEnabled) Send(b, "OnEnable");
        }

        /// <summary>Applies a change that may activate or deactivate the hierarchy below root and
        /// sends Awake/OnEnable or OnDisable where the activity changed; deactivation stops the
        /// coroutines there.</summary>
        internal static void ChangeActive(GameObject root, Action change)
        {
            var objects = new List<GameObject>();
            CollectTree(root, objects);
            var before = objects.Select(o => o.activeInHierarchy).ToList();
            change();
            for (var i = 0; i < objects.Count; i++)
            {
                var now = objects[i].activeInHierarchy;
                if (now == before[i]) continue;
                if (!now) _coroutines.RemoveAll(co => ReferenceEquals(co.Owner.gameObject, objects[i]));
                foreach (var c in objects[i].Components.ToList())
                {
                    if (now) Awaken(c);
                    else if (c is Behaviour b && b.enabled && b.Awoken) Send(b, "OnDisable");
                }
            }
        }

        private static void CollectTree(GameObject gameObject, List<GameObject> found)
        {
            found.Add(gameObject);
            foreach (var child in gameObject.transform.Children) CollectTree(child.gameObject, found);
        }

        internal static void DestroyLater(Object obj)
        {
            if (!_pendingDestroy.Any(o => ReferenceEquals(o, obj))) _pendingDestroy.Add(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.IsDestroyed) return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.Children.ToList()) DestroyNow(child.gameObject);
                var active = go.activeInHierarchy;
                foreach (var c in go.Components.ToList()) DestroyComponent(c, active);
                go.IsDestroyed = true;
                go.transform.parent?.Children.RemoveAll(t => ReferenceEquals(t, go.transform));
                _objects.RemoveAll(o => ReferenceEquals(o, go));
                // A placeholder's own placeholders were made for it alone and go with it.
                var blanks = go.IsPlaceholder ? go.Components.SelectMany(c => SerializedFields(c.GetType()).Select(f => f.GetValue(c))).OfType<Object>().Where(o => o.IsPlaceholder).ToList() : new List<Object>();
                foreach (var blank in blanks) DestroyNow(blank is Component placeholder ? placeholder.gameObject : blank);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.Components.RemoveAll(o => ReferenceEquals(o, c));
            }
            else
            {
                obj.IsDestroyed = true;
            }
        }

        private static void DestroyComponent(Component c, bool active)
        {
            if (active && c is Behaviour b && b.enabled && b.Awoken) Send(b, "OnDisable");
            if (c.Awoken) Send(c, "OnDestroy");
            c.IsDestroyed = true;
            _coroutines.RemoveAll(co => ReferenceEquals(co.Owner, c));
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            _coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs the coroutine to its next yield (into nested routines) and notes what it waits for.</summary>
        private static void Step(Coroutine co)
        {
            while (co.Stack.Count > 0)
            {
                var top = co.Stack.Peek();
                try
                {
                    if (!top.MoveNext())
                    {
                        co.Stack.Pop();
                        continue;
                    }
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    co.Stack.Clear();
                    break;
                }
                var yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.Stack.Push(nested);
                    continue;
                }
                co.ResumeFrame = FrameCount + 1;
                co.ResumeTime = yielded is WaitForSeconds wait ? Time.time + wait.Seconds : 0f;
                co.EndOfFrame = yielded is WaitForEndOfFrame;
                co.WaitFor = yielded as Coroutine;
                return;
            }
            co.Done = true;
            _coroutines.Remove(co);
        }

        /// <summary>A copy of the game object holding original, made as the engine does from the saved
        /// fields: fresh components whose serialized fields are copied, references into the copied
        /// hierarchy pointing at the copies; listeners added at run time are not copied.</summary>
        internal static Object Clone(Object original)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            var copy = CloneTree(source, map);
            copy.name = source.name + "(Clone)";
            copy.ActiveSelf = false;
            foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                foreach (var field in SerializedFields(pair.Key.GetType()))
                {
                    field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), map));
                }
            }
            ChangeActive(copy, () => copy.ActiveSelf = source.activeSelf);
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name) { ActiveSelf = source.ActiveSelf };
            var from = (RectTransform)source.transform;
            var to = (RectTransform)copy.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.anchorMin = from.anchorMin;
            to.sizeDelta = from.sizeDelta;
            map[source] = copy;
            map[from] = to;
            foreach (var c in source.Components.Where(c => !(c is Transform)))
            {
                var cc = Create(c.GetType());
                cc.gameObject = copy;
                copy.Components.Add(cc);
                map[c] = cc;
            }
            foreach (var child in source.transform.Children.ToList())
            {
                CloneTree(child.gameObject, map).transform.SetParent(to, false);
            }
            return copy;
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out var mapped) ? mapped : o;
                case UnityEventBase e:
                    return Activator.CreateInstance(e.GetType());
                case Array a:
                    var array = (Array)a.Clone();
                    for (var i = 0; i < array.Length; i++) array.SetValue(CopyValue(a.GetValue(i), map), i);
                    return array;
                case IList list when IsList(list.GetType()):
                    var copy = (IList)Activator.CreateInstance(list.GetType());
                    foreach (var item in list) copy.Add(CopyValue(item, map));
                    return copy;
                default:
                    return value;
            }
        }

        /// <summary>The fields the engine saves with a component: public or [SerializeField], not
        /// static, readonly or [NonSerialized], of a type it can save.</summary>
        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && CanSave(f.FieldType)) yield return f;
                }
            }
        }

        private static bool CanSave(Type t)
        {
            if (t.IsArray) return CanSave(t.GetElementType());
            if (IsList(t)) return CanSave(t.GetGenericArguments()[0]);
            return t.IsValueType || t == typeof(string) || typeof(Object).IsAssignableFrom(t) ||
                   (t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !t.IsGenericType);
        }

        private static bool IsList(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        /// <summary>In place of a scene: each unassigned serialized field of a component or game object
        /// type gets a blank placeholder object, each collection an empty one, each event and string a
        /// blank one. A type already being filled further up is left unassigned. Placeholders work
        /// but compare equal to null, as unassigned references do, so the scripts' own fallbacks for
        /// an unassigned field still apply.</summary>
        internal static void FillPlaceholders(Component component)
        {
            _filling.Push(component.GetType());
            try
            {
                foreach (var field in SerializedFields(component.GetType()))
                {
                    if (field.GetValue(component) == null) field.SetValue(component, Placeholder(field.FieldType, field.Name));
                }
            }
            finally
            {
                _filling.Pop();
            }
        }

        private static object Placeholder(Type type, string name)
        {
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type == typeof(string)) return "";
            if (IsList(type) || typeof(UnityEventBase).IsAssignableFrom(type) && !type.IsAbstract) return Activator.CreateInstance(type);
            if (type == typeof(GameObject)) return new GameObject(name) { IsPlaceholder = true };
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || _filling.Contains(type)) return null;
            var holder = new GameObject(name);
            var placeholder = typeof(Transform).IsAssignableFrom(type) ? holder.transform : holder.AddComponent(type);
            holder.IsPlaceholder = true;
            holder.Components.ForEach(c => c.IsPlaceholder = true);
            return placeholder;
        }
    }

    /// <summary>Queues the continuations posted to the frame loop's thread until its next frame.</summary>
    internal sealed class LoopContext : SynchronizationContext
    {
        private readonly System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback, object)> _posted = new System.Collections.Concurrent.ConcurrentQueue<(SendOrPostCallback, object)>();

        public override void Post(SendOrPostCallback d, object state)
        {
            _posted.Enqueue((d, state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        internal void RunPosted()
        {
            for (var n = _posted.Count; n > 0 && _posted.TryDequeue(out var item); n--)
            {
                try
                {
                    item.Item1(item.Item2);
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                }
            }
        }

        internal void Clear()
        {
            _posted.Clear();
        }
    }

    public static class Time
    {
        public static float time { get; private set; }

        public static float deltaTime { get; private set; }

        /// <summary>deltaTime smoothed over the recent frames.</summary>
        public static float smoothDeltaTime { get; private set; }

        internal static void Advance(float seconds)
        {
            time += seconds;
            deltaTime = seconds;
            smoothDeltaTime = smoothDeltaTime == 0f ? seconds : smoothDeltaTime + (seconds - smoothDeltaTime) * 0.2f;
        }

        internal static void Reset()
        {
            time = deltaTime = smoothDeltaTime = 0f;
        }
    }

    public class YieldInstruction
    {
    }

    /// <summary>A running coroutine: the stack of nested routines and what the top one waits for.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
        internal int ResumeFrame;
        internal float ResumeTime;
        internal bool EndOfFrame;
        internal Coroutine WaitFor;
        internal bool Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Stack.Push(routine);
        }

        internal bool Ready
        {
            get { return FrameLoop.FrameCount >= ResumeFrame && Time.time >= ResumeTime && (WaitFor == null || WaitFor.Done); }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
