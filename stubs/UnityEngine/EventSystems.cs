// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces, event data, RaycastResult and the
// EventSystem (current, pixelDragThreshold, RaycastAll over the live GraphicRaycasters, IsPointerOverGameObject),
// and EventTrigger for the pointer events down, up and click. Host.TapScreen and Host.Tap deliver pointer
// down/up/click, Host.Drag and Host.Pinch also begin drag/drag/end drag, to the handlers as Unity's input module does.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
        public bool used { get; private set; }
        public void Use() => used = true;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position, pressPosition, delta;
        public int pointerId, clickCount;
        public InputButton button;
        public bool eligibleForClick, dragging;
        public GameObject pointerPress, pointerEnter;
        public RaycastResult pointerCurrentRaycast;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public float distance, index;
        public int depth, sortingOrder;
        public Vector2 screenPosition;
        public Vector3 worldPosition;
        public bool isValid => gameObject != null;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current;
        /// <summary>The last enabled EventSystem (null when none is enabled).</summary>
        public static EventSystem current { get => _current; set => _current = value; }
        /// <summary>How far, in pixels, a pointer moves from where it was pressed before a drag begins.</summary>
        public int pixelDragThreshold = 10;

        void OnEnable() => _current = this;
        void OnDisable() { if (ReferenceEquals(_current, this)) _current = Host.LiveOfType(typeof(EventSystem), false).Cast<EventSystem>().FirstOrDefault(e => e.isActiveAndEnabled && !ReferenceEquals(e, this)); }
        internal static void ResetCurrent() => _current = null;

        /// <summary>Every live GraphicRaycaster's hits, canvases of higher sorting order first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) => Raycast(eventData, raycastResults);
        internal static void Raycast(PointerEventData eventData, List<RaycastResult> results)
        {
            var casters = Host.LiveOfType(typeof(GraphicRaycaster), false).Cast<GraphicRaycaster>().Where(r => r.isActiveAndEnabled)
                .OrderByDescending(r => (r.gameObject.Find(typeof(Canvas)) as Canvas)?.sortingOrder ?? 0).ToList();
            foreach (var r in casters) r.Raycast(eventData, results);
        }

        /// <summary>Whether the pointer (the current touch or mouse position) is over a UI raycast target.</summary>
        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        public bool IsPointerOverGameObject(int pointerId)
        {
            var p = Input.touchCount > 0 ? Input.GetTouch(0).position : new Vector2(Input.mousePosition.x, Input.mousePosition.y);
            var results = new List<RaycastResult>();
            Raycast(new PointerEventData(this) { position = p, pointerId = pointerId }, results);
            return results.Count > 0;
        }
    }

    public enum EventTriggerType { PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick }

    /// <summary>Calls the entries' callbacks for the pointer events it receives.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (var entry in triggers.ToArray()) if (entry.eventID == id) entry.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
        public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
    }
}
