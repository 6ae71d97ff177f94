// Stand-in of the Unity engine: the UI components (UnityEngine.UI) and the pointer events
// (UnityEngine.EventSystems) the scenes wire to the scripts. Nothing is drawn; each component keeps
// its state, and the host delivers taps and drags through Button.onClick, EventTrigger and the
// drag handler interfaces.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        [SerializeField] float m_FillAmount = 1f;

        /// <summary>Clamped to 0..1, as Unity does.</summary>
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;
    }

    public class Button : Selectable
    {
        [Serializable]
        public class ButtonClickedEvent : UnityEngine.Events.UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class ScrollRect : Behaviour
    {
        public bool horizontal = true;
        public bool vertical = true;
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    /// <summary>
    /// Unity's PointerEventData is constructed with an EventSystem and carries position, button and
    /// other pointer data; this stub has a parameterless constructor and holds only delta.
    /// </summary>
    public class PointerEventData
    {
        public Vector2 delta { get; set; }
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, BeginDrag, EndDrag }

    /// <summary>Calls the scene's entries for pointer events on its object.</summary>
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            /// <summary>
            /// In Unity this callback is an EventTrigger.TriggerEvent, which passes BaseEventData
            /// to its listeners; here it is a plain UnityEvent, so entry handlers receive no event
            /// data.
            /// </summary>
            public UnityEngine.Events.UnityEvent callback = new UnityEngine.Events.UnityEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        public UnityEngine.Events.UnityEvent Get(EventTriggerType type)
        {
            foreach (Entry e in triggers) if (e.eventID == type) return e.callback;
            var entry = new Entry { eventID = type };
            triggers.Add(entry);
            return entry.callback;
        }

        public bool Has(EventTriggerType type) => triggers.Exists(e => e.eventID == type);

        public void Send(EventTriggerType type)
        {
            foreach (Entry e in triggers.ToArray()) if (e.eventID == type) e.callback.Invoke();
        }
    }
}

namespace UnityEngine.Events
{
    /// <summary>
    /// A scene's call: the target object, its public method's name and the argument the scene gives.
    /// It is serialized, so Instantiate points the target and an object argument at the copies.
    /// </summary>
    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public Object objectArgument;
        public string stringArgument;
        public int intArgument;
        public float floatArgument;
        public bool boolArgument;
        public int mode;

        public void Invoke()
        {
            if (!target) return;
            object[] args = mode switch
            {
                1 => new object[] { objectArgument },
                2 => new object[] { intArgument },
                3 => new object[] { stringArgument },
                4 => new object[] { floatArgument },
                5 => new object[] { boolArgument },
                _ => new object[0]
            };
            Type wanted = args.Length == 0 ? null : mode == 1 ? null : args[0].GetType();
            foreach (var m in target.GetType().GetMethods())
            {
                var ps = m.GetParameters();
                if (m.Name != methodName || ps.Length != args.Length) continue;
                if (args.Length == 1 && (mode == 1 ? !(objectArgument == null || ps[0].ParameterType.IsInstanceOfType(objectArgument)) : ps[0].ParameterType != wanted)) continue;
                if (mode == 1 && objectArgument == null) args[0] = null;
                UnityEngine.StandIn.Engine.Guard(() => m.Invoke(target, args));
                return;
            }
            Debug.LogError($"Method {methodName} not found on {target}");
        }
    }

    [Serializable]
    public class UnityEvent
    {
        /// <summary>
        /// Unity's UnityEvent also calls runtime listeners added with AddListener when it is
        /// invoked; this stub keeps only these persistent calls, and Invoke runs nothing else.
        /// </summary>
        public List<PersistentCall> calls = new List<PersistentCall>();
        public void AddPersistent(Object target, string methodName) => calls.Add(new PersistentCall { target = target, methodName = methodName });
        public void AddPersistent(Object target, string methodName, Object argument) =>
            calls.Add(new PersistentCall { target = target, methodName = methodName, objectArgument = argument, mode = 1 });
        public void AddPersistent(Object target, string methodName, int argument) =>
            calls.Add(new PersistentCall { target = target, methodName = methodName, intArgument = argument, mode = 2 });
        public void AddPersistent(Object target, string methodName, string argument) =>
            calls.Add(new PersistentCall { target = target, methodName = methodName, stringArgument = argument, mode = 3 });
        public void AddPersistent(Object target, string methodName, float argument) =>
            calls.Add(new PersistentCall { target = target, methodName = methodName, floatArgument = argument, mode = 4 });
        public void AddPersistent(Object target, string methodName, bool argument) =>
            calls.Add(new PersistentCall { target = target, methodName = methodName, boolArgument = argument, mode = 5 });

        public void Invoke()
        {
            foreach (PersistentCall c in calls.ToArray()) c.Invoke();
        }
    }
}
