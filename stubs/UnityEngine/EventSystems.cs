// Stand-in for Unity's UnityEngine.EventSystems: pointer event data and handlers, the EventSystem (UI raycasts, mouse input module) and EventTrigger.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// The input module here runs only on the current EventSystem and follows the left mouse button
    /// alone, raycasting live Graphics directly rather than through raycaster components.
    /// </summary>
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
    public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    // Sends an event to the handlers on a GameObject (active, enabled components only), reporting their exceptions as Unity does.
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            bool any = false;
            foreach (var c in target.GetComponents<Component>())
            {
                if (!(c is T handler) || !Usable(c)) continue;
                any = true;
                Engine.Guard(() => functor(handler, eventData));
            }
            return any;
        }

        // The first GameObject from root up the hierarchy that handles T.
        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler => Find(root, typeof(T));

        internal static GameObject Find(GameObject root, params Type[] handlers)
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                foreach (var c in t.gameObject.GetComponents<Component>())
                    if (Usable(c) && Array.Exists(handlers, h => h.IsInstanceOfType(c))) return t.gameObject;
            return null;
        }

        static bool Usable(Component c) => c != null && (!(c is Behaviour b) || b.isActiveAndEnabled);
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        [NonSerialized] PointerEventData pointer;
        [NonSerialized] GameObject pressTarget, dragTarget;
        [NonSerialized] bool dragging;

        /// <summary>
        /// Each newly enabled EventSystem becomes current here and replaces the one before, whereas
        /// in Unity the first enabled EventSystem stays current until it is disabled.
        /// </summary>
        internal override void EngineEnable()
        {
            base.EngineEnable();
            current = this;
        }

        internal override void EngineDisable()
        {
            base.EngineDisable();
            if (current != this) return;
            current = null;
            foreach (var e in Engine.Live<EventSystem>())
                if (e != this && e.isActiveAndEnabled) current = e;
        }

        // Every active raycast-target Graphic whose screen rect holds the position, topmost first.
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var graphics = Engine.Live<Graphic>();
            // Hit order here is only the reverse of Engine.Live's list, whereas Unity sorts hits
            // by canvas sort order, sorting layer and graphic depth.
            for (int i = graphics.Count - 1; i >= 0; i--)
            {
                var g = graphics[i];
                if (!g.isActiveAndEnabled || !g.raycastTarget || !(g.transform is RectTransform rt)) continue;
                if (!rt.ScreenRect.Contains(eventData.position) || Blocked(g.transform)) continue;
                raycastResults.Add(new RaycastResult { gameObject = g.gameObject });
            }
        }

        static bool Blocked(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group != null && group.enabled && !group.blocksRaycasts) return true;
            }
            return false;
        }

        GameObject TopHit(PointerEventData data)
        {
            var hits = new List<RaycastResult>();
            RaycastAll(data, hits);
            return hits.Count > 0 ? hits[0].gameObject : null;
        }

        GameObject PressHandler(GameObject hit) => ExecuteEvents.Find(hit, typeof(IPointerDownHandler), typeof(IPointerClickHandler));

        // The input module: left mouse button press, drag, release and click.
        void Update()
        {
            if (current != this) return;
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                pointer = new PointerEventData(this) { position = pos, pressPosition = pos };
                var hit = TopHit(pointer);
                pressTarget = PressHandler(hit);
                dragTarget = ExecuteEvents.Find(hit, typeof(IDragHandler), typeof(IBeginDragHandler));
                dragging = false;
                ExecuteEvents.Execute<IPointerDownHandler>(pressTarget, pointer, (h, d) => h.OnPointerDown((PointerEventData)d));
            }
            if (pointer == null) return;
            pointer.delta = pos - pointer.position;
            pointer.position = pos;
            // Dragging starts on any pointer movement in this stub, whereas Unity's module waits
            // until the press has moved past the EventSystem's pixel drag threshold.
            if (Input.GetMouseButton(0) && pointer.delta != Vector2.zero && dragTarget != null)
            {
                if (!dragging) ExecuteEvents.Execute<IBeginDragHandler>(dragTarget, pointer, (h, d) => h.OnBeginDrag((PointerEventData)d));
                dragging = true;
                ExecuteEvents.Execute<IDragHandler>(dragTarget, pointer, (h, d) => h.OnDrag((PointerEventData)d));
            }
            if (!Input.GetMouseButtonUp(0)) return;
            var data = pointer;
            pointer = null;
            // Unity's module sends pointer-up first, then click or drop, then end-drag, whereas
            // this stub sends drop and end-drag before pointer-up and click.
            if (dragging)
            {
                var drop = ExecuteEvents.Find(TopHit(data), typeof(IDropHandler));
                ExecuteEvents.Execute<IDropHandler>(drop, data, (h, d) => h.OnDrop((PointerEventData)d));
                ExecuteEvents.Execute<IEndDragHandler>(dragTarget, data, (h, d) => h.OnEndDrag((PointerEventData)d));
            }
            ExecuteEvents.Execute<IPointerUpHandler>(pressTarget, data, (h, d) => h.OnPointerUp((PointerEventData)d));
            if (!dragging && pressTarget != null && PressHandler(TopHit(data)) == pressTarget)
                ExecuteEvents.Execute<IPointerClickHandler>(pressTarget, data, (h, d) => h.OnPointerClick((PointerEventData)d));
        }
    }

    public enum EventTriggerType { PointerDown, PointerUp, PointerClick, Drag, Drop, BeginDrag, EndDrag }

    // Wires pointer events to UnityEvents (scene builders add entries with persistent listeners).
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler,
        IBeginDragHandler, IDragHandler, IEndDragHandler, IDropHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Fire(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var e in triggers.ToArray())
                if (e.eventID == id) e.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Fire(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Fire(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Fire(EventTriggerType.PointerClick, eventData);
        public virtual void OnBeginDrag(PointerEventData eventData) => Fire(EventTriggerType.BeginDrag, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Fire(EventTriggerType.Drag, eventData);
        public virtual void OnEndDrag(PointerEventData eventData) => Fire(EventTriggerType.EndDrag, eventData);
        public virtual void OnDrop(PointerEventData eventData) => Fire(EventTriggerType.Drop, eventData);
    }
}
