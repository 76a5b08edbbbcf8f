using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace QUALEREX.Usefully
{
    /// <summary>
    /// フリックを判定して指定のメソッドを呼び出す
    /// </summary>
    public class CommonFlick : MonoBehaviour, IDragHandler, IEndDragHandler
    {
        [SerializeField]
        [Header("フリック設定")]
        [Range(0f, 30f)]
        private float m_enableMagnitude = 1f;

        [SerializeField]
        [Range(0, 180f)]
        private float m_enableHorizontalAngle = 60f;

        [SerializeField]
        [Range(0f, 180f)]
        private float m_enableVerticalAngle = 30f;

        [SerializeField]
        [Header("イベント設定")]
        private UnityEvent m_onFlickUp = new UnityEvent();

        [SerializeField]
        private UnityEvent m_onFlickDown = new UnityEvent();

        [SerializeField]
        private UnityEvent m_onFlickLeft = new UnityEvent();

        [SerializeField]
        private UnityEvent m_onFlickRight = new UnityEvent();

        [SerializeField]
        private RectTransform m_targetRect;

        private Queue<Vector2> m_delta = new Queue<Vector2>();

        [SerializeField]
        [Header("判定直近データ数")]
        private int m_stackNum = 3;

        [SerializeField]
        [Header("正規化するか？")]
        private bool m_bNormalized;

        public UnityEvent onFlickUp => m_onFlickUp;
        public UnityEvent onFlickDown => m_onFlickDown;
        public UnityEvent onFlickLeft => m_onFlickLeft;
        public UnityEvent onFlickRight => m_onFlickRight;

        public RectTransform targetRect
        {
            set => m_targetRect = value;
        }


        public void OnDrag(PointerEventData eventData)
        {
            // Once the queue is full, the oldest delta is dropped before the new one is added, so
            // it keeps the most recent ones.
            if (m_delta.Count >= m_stackNum)
            {
                m_delta.Dequeue();
            }

            m_delta.Enqueue(eventData.delta);
        }

        public void OnEndDrag(PointerEventData eventData)
        {

            if (m_targetRect != null)
            {
                // Drags whose press position is outside the target rect are ignored.
                if (!m_targetRect.WorldRect().Contains(eventData.pointerPressRaycast.worldPosition))
                {
                    Debug.Log("範囲外");
                    m_delta.Clear();
                    return;
                }
            }

            // The final delta is included, so the average covers up to m_stackNum + 1 samples.
            m_delta.Enqueue(eventData.delta);
            var average = new Vector2(m_delta.Sum(i => i.x), m_delta.Sum(i => i.y)) / m_delta.Count();
            // The deltas belong to this drag only, whatever it turns out to be.
            m_delta.Clear();

            var delta_magnitude = average.magnitude;
            var magnitude = m_enableMagnitude;
            if (m_bNormalized)
            {
                delta_magnitude /= Screen.width;
                magnitude /= Screen.width;
            }
            // Averages below the threshold trigger no action.
            if (delta_magnitude < magnitude)
            {
                return;
            }

            // The direction uses the average too, so a pointer that stops before release keeps the
            // drag's direction. Vertical is tested first, so it wins wherever the angle ranges
            // overlap. With the defaults, within 30° of up or down counts as vertical and within 60°
            // of left or right counts as horizontal.
            if (Vector2.Angle(Vector2.up, average.normalized) < m_enableVerticalAngle)
            {
                m_onFlickUp.Invoke();
                return;
            }

            if (Vector2.Angle(Vector2.down, average.normalized) < m_enableVerticalAngle)
            {
                m_onFlickDown.Invoke();
                return;
            }

            if (Vector2.Angle(Vector2.left, average.normalized) < m_enableHorizontalAngle)
            {
                Debug.Log("LEFT");
                m_onFlickLeft.Invoke();
                return;
            }

            if (Vector2.Angle(Vector2.right, average.normalized) < m_enableHorizontalAngle)
            {
                Debug.Log("RIGHT");
                m_onFlickRight.Invoke();
                return;
            }
        }
    }
}
