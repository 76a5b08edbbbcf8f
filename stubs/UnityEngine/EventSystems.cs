// A plain stand-in for the engine's event system (UnityEngine.EventSystems), not the engine.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    /// <summary>The host delivers pointer events by calling these handler interfaces on a GameObject's components.</summary>
    public interface IEventSystemHandler { }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        protected virtual void Start() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system is dropped in this stub; Unity's BaseEventData keeps it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    /// <summary>Where the press hit the scene, in world space.</summary>
    public struct RaycastResult
    {
        public Vector3 worldPosition;
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }

        /// <summary>The screen is the canvas (an overlay), so no camera takes part.</summary>
        public Camera pressEventCamera => null;
    }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// Only stores the object here; Unity also sends deselect and select events.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        /// <summary>
        /// Here the last enabled system becomes current and stays so after disabling; Unity keeps a
        /// list and reports its first enabled entry.
        /// </summary>
        protected override void OnEnable() { current = this; }
    }

    public enum EventTriggerType { PointerUp = 3 }

    public class EventTrigger : MonoBehaviour, IPointerUpHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerUp;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers => m_Delegates;

        public void OnPointerUp(PointerEventData eventData)
        {
            foreach (var entry in m_Delegates.ToArray())
                if (entry.eventID == EventTriggerType.PointerUp) entry.callback.Invoke(eventData);
        }
    }
}
