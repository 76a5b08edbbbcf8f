// A plain stand-in for the engine's transforms (UnityEngine), not the engine: no rotation.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        [SerializeField] internal Vector3 m_LocalPosition;
        [SerializeField] internal Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 lossyScale => m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }

        /// <summary>
        /// Gives position plus lossyScale times the point, with no rotation, unlike Unity, whose
        /// TransformPoint also rotates.
        /// </summary>
        public Vector3 TransformPoint(Vector3 position) { return this.position + Vector3.Scale(lossyScale, position); }

        public Vector3 InverseTransformPoint(Vector3 position)
        {
            var scale = lossyScale;
            var d = position - this.position;
            return new Vector3(d.x / scale.x, d.y / scale.y, d.z / scale.z);
        }

        public Transform parent => m_Parent;

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            var go = gameObject;
            var wasActive = go.activeInHierarchy;
            var worldPosition = position;
            var worldScale = lossyScale;
            var oldParent = m_Parent;
            oldParent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = worldPosition;
                var parentScale = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
            if (wasActive != go.activeInHierarchy) GameObject.SendActivation(go, !wasActive, true);
            // Only OnTransformChildrenChanged reaches the old and new parent. Unity also sends
            // OnTransformParentChanged to this transform, which this stub never does.
            if (oldParent != null) Messages.Send(oldParent.gameObject, "OnTransformChildrenChanged");
            if (parent != null) Messages.Send(parent.gameObject, "OnTransformChildrenChanged");
        }

        public int childCount => m_Children.Count;
        public Transform GetChild(int index) { return m_Children[index]; }
        /// <summary>
        /// A root gives 0 here, and SetSiblingIndex ignores it. In Unity a root has an index among
        /// the scene's root objects and can be moved.
        /// </summary>
        public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.m_Children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            var siblings = m_Parent.m_Children;
            siblings.Remove(this);
            siblings.Insert(Mathf.Clamp(index, 0, siblings.Count), this);
            Messages.Send(m_Parent.gameObject, "OnTransformChildrenChanged");
        }

        /// <summary>A child by name; a path "a/b" goes down one level a segment.</summary>
        public Transform Find(string n)
        {
            var current = this;
            foreach (var part in n.Split('/'))
            {
                current = current.m_Children.Find(child => child.name == part);
                if (current == null) return null;
            }
            return current;
        }

        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
    }

    /// <summary>No anchors: rect is (-pivot * sizeDelta, sizeDelta), anchoredPosition is localPosition's x and y.</summary>
    public class RectTransform : Transform
    {
        [SerializeField] Vector2 m_SizeDelta;
        [SerializeField] Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Rect rect => new Rect(-m_Pivot.x * m_SizeDelta.x, -m_Pivot.y * m_SizeDelta.y, m_SizeDelta.x, m_SizeDelta.y);

        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }
    }
}
