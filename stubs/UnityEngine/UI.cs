// A plain stand-in for the engine's UI graphics and controls (UnityEngine.UI), not the engine: nothing is rendered.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv0;
    }

    /// <summary>Vertices and triangles; the stream lists each triangle's three vertices.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> m_Vertices = new List<UIVertex>();
        readonly List<int> m_Indices = new List<int>();

        public void Clear()
        {
            m_Vertices.Clear();
            m_Indices.Clear();
        }

        /// <summary>Four vertices bottom-left, top-left, top-right, bottom-right: triangles bl tl tr and tr br bl.</summary>
        internal void AddQuad(UIVertex[] quad)
        {
            var start = m_Vertices.Count;
            m_Vertices.AddRange(quad);
            m_Indices.AddRange(new[] { start, start + 1, start + 2, start + 2, start + 3, start });
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            stream.AddRange(m_Indices.Select(index => m_Vertices[index]));
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            m_Indices.AddRange(Enumerable.Range(m_Vertices.Count, verts.Count));
            m_Vertices.AddRange(verts);
        }
    }

    /// <summary>Marked dirty, it is rebuilt in the frame: its own quads, then each enabled BaseMeshEffect in component order.</summary>
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        static Material s_DefaultGraphicMaterial;

        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        internal bool m_VerticesDirty;
        internal List<UIVertex> m_Stream = new List<UIVertex>();

        public static Material defaultGraphicMaterial => s_DefaultGraphicMaterial ?? (s_DefaultGraphicMaterial = new Material(Shader.Find("UI/Default")));

        public Color color { get { return m_Color; } set { m_Color = value; SetVerticesDirty(); } }
        public Material material { get { return m_Material != null ? m_Material : defaultGraphicMaterial; } set { m_Material = value; } }
        public RectTransform rectTransform => (RectTransform)transform;

        public void SetVerticesDirty() { m_VerticesDirty = true; }

        protected override void OnEnable() { SetVerticesDirty(); }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            var r = rectTransform.rect;
            AddQuad(vh, r.xMin, r.yMin, r.xMax, r.yMax);
        }

        /// <summary>A quad from (x0, y0) to (x1, y1) in the colour, its uv the place within the rect.</summary>
        protected void AddQuad(VertexHelper vh, float x0, float y0, float x1, float y1)
        {
            var r = rectTransform.rect;
            UIVertex Vertex(float x, float y) => new UIVertex
            {
                position = new Vector3(x, y),
                color = m_Color,
                uv0 = new Vector2(r.width == 0 ? 0 : (x - r.xMin) / r.width, r.height == 0 ? 0 : (y - r.yMin) / r.height),
            };
            vh.AddQuad(new[] { Vertex(x0, y0), Vertex(x0, y1), Vertex(x1, y1), Vertex(x1, y0) });
        }

        internal void Rebuild()
        {
            m_VerticesDirty = false;
            var vh = new VertexHelper();
            OnPopulateMesh(vh);
            foreach (var effect in GetComponents<BaseMeshEffect>())
                if (effect.isActiveAndEnabled) effect.ModifyMesh(vh);
            vh.GetUIVertexStream(m_Stream);
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        public string text { get { return m_Text; } set { m_Text = value; SetVerticesDirty(); } }

        /// <summary>No glyphs are drawn.</summary>
        protected override void OnPopulateMesh(VertexHelper vh) { vh.Clear(); }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled }

        [SerializeField] Sprite m_Sprite;
        [SerializeField] Type m_Type;
        [SerializeField] bool m_FillCenter = true;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; SetVerticesDirty(); } }
        public Type type { get { return m_Type; } set { m_Type = value; SetVerticesDirty(); } }
        public bool fillCenter { get { return m_FillCenter; } set { m_FillCenter = value; SetVerticesDirty(); } }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            var border = m_Sprite == null ? new Vector4() : m_Sprite.border;
            // A Tiled image whose sprite has no border falls back to one plain quad here. Unity
            // tiles such a sprite across the whole rect.
            if (m_Type == Type.Simple || (border.x == 0 && border.y == 0 && border.z == 0 && border.w == 0))
            {
                base.OnPopulateMesh(vh);
                return;
            }
            vh.Clear();
            var r = rectTransform.rect;
            float[] xs = { r.xMin, r.xMin + border.x, r.xMax - border.z, r.xMax };
            float[] ys = { r.yMin, r.yMin + border.y, r.yMax - border.w, r.yMax };
            if (m_Type == Type.Sliced)
            {
                for (var column = 0; column < 3; column++)
                    for (var row = 0; row < 3; row++)
                        if (m_FillCenter || column != 1 || row != 1) AddQuad(vh, xs[column], ys[row], xs[column + 1], ys[row + 1]);
                return;
            }
            // Tile size is the sprite's inner size in pixels, so one rect unit is one pixel. Unity
            // divides it by the sprite's pixels per unit.
            var columns = Tiles(xs[1], xs[2], m_Sprite.rect.width - border.x - border.z);
            var rows = Tiles(ys[1], ys[2], m_Sprite.rect.height - border.y - border.w);
            if (m_FillCenter)
                foreach (var (y0, y1) in rows)
                    foreach (var (x0, x1) in columns) AddQuad(vh, x0, y0, x1, y1);
            foreach (var (y0, y1) in rows)
            {
                AddQuad(vh, xs[0], y0, xs[1], y1);
                AddQuad(vh, xs[2], y0, xs[3], y1);
            }
            foreach (var (x0, x1) in columns)
            {
                AddQuad(vh, x0, ys[0], x1, ys[1]);
                AddQuad(vh, x0, ys[2], x1, ys[3]);
            }
            AddQuad(vh, xs[0], ys[0], xs[1], ys[1]);
            AddQuad(vh, xs[2], ys[0], xs[3], ys[1]);
            AddQuad(vh, xs[0], ys[2], xs[1], ys[3]);
            AddQuad(vh, xs[2], ys[2], xs[3], ys[3]);
        }

        /// <summary>Tiles of the given size from start to end, the last one cut to fit.</summary>
        static List<(float, float)> Tiles(float start, float end, float size)
        {
            var tiles = new List<(float, float)>();
            for (var at = start; at < end && size > 0; at += size) tiles.Add((at, Math.Min(at + size, end)));
            return tiles;
        }
    }

    [ExecuteAlways]
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public Graphic graphic => GetComponent<Graphic>();

        protected override void OnEnable() { graphic?.SetVerticesDirty(); }
        protected override void OnDisable() { graphic?.SetVerticesDirty(); }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Selectable : UIBehaviour
    {
        /// <summary>
        /// There is no check for a missing EventSystem, so with none current this throws. Unity
        /// returns without selecting.
        /// </summary>
        public virtual void Select() { EventSystem.current.SetSelectedGameObject(gameObject); }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;

        public void OnPointerClick(PointerEventData eventData)
        {
            // Any pointer button clicks an active button here. Unity reacts only to the left
            // button, and only when the control is interactable.
            if (IsActive()) m_OnClick.Invoke();
        }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        /// <summary>
        /// A group given in serialized data is not in that group's list until the group property is
        /// set, so the group's other toggles never switch this one off. Unity registers the toggle
        /// with its group on enable.
        /// </summary>
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public ToggleGroup group
        {
            get { return m_Group; }
            set
            {
                m_Group?.m_Toggles.Remove(this);
                m_Group = value;
                m_Group?.m_Toggles.Add(this);
            }
        }

        /// <summary>onValueChanged fires only on a change; an enabled group keeps one toggle on at most.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                var grouped = m_Group != null && m_Group.enabled;
                if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.m_Toggles.Any(t => t != this && t.m_IsOn)) return;
                m_IsOn = value;
                if (value && grouped)
                    foreach (var other in m_Group.m_Toggles.ToArray())
                        if (other != this) other.isOn = false;
                onValueChanged.Invoke(m_IsOn);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive()) isOn = !isOn;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        internal readonly List<Toggle> m_Toggles = new List<Toggle>();
        [SerializeField] bool m_AllowSwitchOff;
        public bool allowSwitchOff { get { return m_AllowSwitchOff; } set { m_AllowSwitchOff = value; } }
    }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }

        [SerializeField] float m_MinValue;
        [SerializeField] float m_MaxValue = 1f;
        [SerializeField] float m_Value;
        [SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged => m_OnValueChanged;
        /// <summary>
        /// Changing minValue or maxValue leaves value as it is. Unity re-clamps value on either
        /// change and reports it if it moved.
        /// </summary>
        public float minValue { get { return m_MinValue; } set { m_MinValue = value; } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; } }

        /// <summary>Clamped to minValue..maxValue; onValueChanged fires on a change.</summary>
        public float value
        {
            get { return m_Value; }
            set
            {
                var clamped = Mathf.Clamp(value, m_MinValue, m_MaxValue);
                if (clamped == m_Value) return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }

    public class Dropdown : Selectable
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField] string m_Text;
            public OptionData(string text) { m_Text = text; }
            public string text => m_Text;
        }

        [Serializable] public class DropdownEvent : UnityEvent<int> { }

        [SerializeField] List<OptionData> m_Options = new List<OptionData>();
        [SerializeField] int m_Value;
        [SerializeField] DropdownEvent m_OnValueChanged = new DropdownEvent();

        public List<OptionData> options => m_Options;
        public DropdownEvent onValueChanged => m_OnValueChanged;

        public void ClearOptions()
        {
            m_Options.Clear();
            m_Value = 0;
        }

        public void AddOptions(List<OptionData> options) { m_Options.AddRange(options); }

        /// <summary>Kept within the options; onValueChanged fires on a change.</summary>
        public int value
        {
            get { return m_Value; }
            set
            {
                var clamped = Mathf.Clamp(value, 0, Math.Max(0, m_Options.Count - 1));
                if (clamped == m_Value) return;
                m_Value = clamped;
                m_OnValueChanged.Invoke(clamped);
            }
        }
    }

    /// <summary>
    /// Empty: no value, size or events, unlike Unity's Scrollbar.
    /// </summary>
    public class Scrollbar : Selectable { }
}
