// Stand-in for the engine's events (UnityEvent) and event system (the selected object, the
// handler interfaces and their event data).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Holds the listeners added at run time; Invoke calls them in the order added.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> Listeners = new List<Delegate>();

        public void RemoveAllListeners()
        {
            Listeners.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            Listeners.Add(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in Listeners.ToList()) call();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            Listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in Listeners.ToList()) call(arg0);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }

    public interface IUpdateSelectedHandler : IEventSystemHandler
    {
        void OnUpdateSelected(BaseEventData eventData);
    }

    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }

    public class BaseEventData
    {
        private readonly EventSystem _eventSystem;

        public BaseEventData(EventSystem eventSystem)
        {
            _eventSystem = eventSystem;
        }

        public GameObject selectedObject
        {
            get { return _eventSystem.currentSelectedGameObject; }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }
    }

    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake()
        {
        }
    }

    /// <summary>The latest enabled one is current. Each frame it sends OnUpdateSelected to the
    /// selected object, and OnSubmit when Return or keypad Enter went down.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>A newly selected object gets OnSelect; an input field that loses the focus ends
        /// its edit.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (ReferenceEquals(selected, currentSelectedGameObject)) return;
            var previous = currentSelectedGameObject;
            currentSelectedGameObject = selected;
            // Unlike Unity, this stub sends no OnDeselect to the previous object; instead it calls
            // onEndEdit on that object's input fields directly, which in Unity an input field does
            // itself when it is deselected.
            foreach (var field in previous?.Components.OfType<UnityEngine.UI.InputField>().ToList() ?? new List<UnityEngine.UI.InputField>())
            {
                field.onEndEdit.Invoke(field.text);
            }
            if (!(selected is null)) Send<ISelectHandler>(selected, h => h.OnSelect(pointer));
        }

        private void OnEnable()
        {
            current = this;
        }

        private void OnDisable()
        {
            // Unity makes the first enabled event system current and, when that one is disabled,
            // passes to the next enabled one; this stub makes the latest one current and leaves
            // none.
            if (ReferenceEquals(current, this)) current = null;
        }

        private void Update()
        {
            var selected = currentSelectedGameObject;
            if (selected is null) return;
            Send<IUpdateSelectedHandler>(selected, h => h.OnUpdateSelected(new BaseEventData(this)));
            // In Unity an input module sends OnSubmit, from its Submit button, not the event
            // system itself.
            if (Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter))
            {
                Send<ISubmitHandler>(selected, h => h.OnSubmit(new BaseEventData(this)));
            }
        }

        private static void Send<T>(GameObject target, Action<T> call) where T : IEventSystemHandler
        {
            foreach (var c in target.Components.ToList())
            {
                if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled)) call(handler);
            }
        }
    }
}
