// A plain stand-in for the engine's scroll view (UnityEngine.UI), not the engine: no elasticity and no clamping.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class Camera : Behaviour { }

    public static class RectTransformUtility
    {
        /// <summary>The screen is the canvas (an overlay): a screen point is a world point.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            // cam is ignored, and the result is always true; Unity returns false when the ray from
            // the camera misses the rectangle's plane.
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        /// <summary>
        /// The scrollbars are only held. Unity's scroll rect sets their size and value and follows
        /// their changes, but nothing here reads or moves them.
        /// </summary>
        [SerializeField] Scrollbar m_HorizontalScrollbar;
        [SerializeField] Scrollbar m_VerticalScrollbar;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        Vector2 m_Velocity;
        bool m_Dragging;
        Vector2 m_PointerStartLocalCursor;
        Vector2 m_ContentStartPosition;
        Vector2 m_PrevPosition;
        Rect m_ViewBounds, m_ContentBounds;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public Scrollbar horizontalScrollbar { get { return m_HorizontalScrollbar; } set { m_HorizontalScrollbar = value; } }
        public Scrollbar verticalScrollbar => m_VerticalScrollbar;
        public ScrollRectEvent onValueChanged => m_OnValueChanged;
        public Vector2 velocity => m_Velocity;
        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        /// <summary>The content's and the view's bounds, in the view's space.</summary>
        protected void UpdateBounds()
        {
            var view = viewRect;
            m_ViewBounds = view.rect;
            var r = m_Content.rect;
            Vector2 min = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMin, r.yMin)));
            Vector2 max = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(r.xMax, r.yMax)));
            m_ContentBounds = new Rect(min.x, min.y, max.x - min.x, max.y - min.y);
        }

        /// <summary>0 where the content's left (bottom) edge is at the view's, 1 where its right (top) edge is.</summary>
        public Vector2 normalizedPosition
        {
            get { return new Vector2(GetNormalized(0), GetNormalized(1)); }
            set
            {
                SetNormalized(value.x, 0);
                SetNormalized(value.y, 1);
            }
        }

        public float verticalNormalizedPosition { get { return GetNormalized(1); } set { SetNormalized(value, 1); } }

        float GetNormalized(int axis)
        {
            UpdateBounds();
            var hidden = axis == 0 ? m_ContentBounds.width - m_ViewBounds.width : m_ContentBounds.height - m_ViewBounds.height;
            if (hidden <= 0) return 0;
            return axis == 0 ? (m_ViewBounds.xMin - m_ContentBounds.xMin) / hidden : (m_ViewBounds.yMin - m_ContentBounds.yMin) / hidden;
        }

        void SetNormalized(float value, int axis)
        {
            UpdateBounds();
            var hidden = axis == 0 ? m_ContentBounds.width - m_ViewBounds.width : m_ContentBounds.height - m_ViewBounds.height;
            var viewMin = axis == 0 ? m_ViewBounds.xMin : m_ViewBounds.yMin;
            var contentMin = axis == 0 ? m_ContentBounds.xMin : m_ContentBounds.yMin;
            var shift = viewMin - value * Math.Max(hidden, 0) - contentMin;
            var scale = viewRect.lossyScale;
            var position = m_Content.position;
            if (axis == 0) position.x += shift * scale.x; else position.y += shift * scale.y;
            m_Content.position = position;
        }

        /// <summary>
        /// The velocity is cleared for any button; Unity returns early unless the left button is
        /// pressed.
        /// </summary>
        public virtual void OnInitializePotentialDrag(PointerEventData eventData) { m_Velocity = Vector2.zero; }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            UpdateBounds();
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        /// <summary>The content follows the pointer along the allowed axes.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out var localCursor);
            UpdateBounds();
            var position = m_ContentStartPosition + (localCursor - m_PointerStartLocalCursor);
            if (!m_Horizontal) position.x = m_Content.anchoredPosition.x;
            if (!m_Vertical) position.y = m_Content.anchoredPosition.y;
            m_Content.anchoredPosition = position;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        /// <summary>
        /// While dragging, the velocity follows the content's movement; after the release, with inertia, the
        /// content goes on moving while the velocity decays. onValueChanged fires when the content moved.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (!m_Content) return;
            // Scaled time is used here; Unity's scroll rect uses Time.unscaledDeltaTime.
            var deltaTime = Time.deltaTime;
            var position = m_Content.anchoredPosition;
            if (m_Dragging && m_Inertia)
            {
                m_Velocity = Vector2.Lerp(m_Velocity, (position - m_PrevPosition) / deltaTime, deltaTime * 10);
            }
            else if (!m_Dragging && m_Velocity != Vector2.zero)
            {
                if (!m_Inertia)
                {
                    m_Velocity = Vector2.zero;
                }
                else
                {
                    m_Velocity *= (float)Math.Pow(m_DecelerationRate, deltaTime);
                    if (m_Velocity.magnitude < 1) m_Velocity = Vector2.zero;
                    if (!m_Horizontal) m_Velocity.x = 0;
                    if (!m_Vertical) m_Velocity.y = 0;
                    position += m_Velocity * deltaTime;
                    m_Content.anchoredPosition = position;
                }
            }
            // Only a change in the content's position fires the event; Unity also fires it when
            // the view bounds or content bounds change.
            if (position != m_PrevPosition)
            {
                m_OnValueChanged.Invoke(normalizedPosition);
                m_PrevPosition = m_Content.anchoredPosition;
            }
        }
    }
}
