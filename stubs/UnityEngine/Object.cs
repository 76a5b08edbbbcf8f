// A plain stand-in for the engine's object model (UnityEngine), not the engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    /// <summary>
    /// Header, Tooltip and Range drop their arguments in this stub; Unity's versions keep them in
    /// their header, tooltip, min and max fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName, int order) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public Type m_Type0;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    public class Object
    {
        string m_Name = "";
        internal bool m_Destroyed;

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b) { return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }
        public override int GetHashCode() { return RuntimeHelpers.GetHashCode(this); }

        public static GameObject Instantiate(GameObject original) { return Serialization.CloneHierarchy(original); }

        /// <summary>Queued: the object is detached at the end of the frame.</summary>
        public static void Destroy(Object obj) { if (obj) Host.s_DestroyQueue.Add(obj); }

        /// <summary>There is one scene and no scene loads, so there is nothing more to keep.</summary>
        public static void DontDestroyOnLoad(Object target) { }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (var go in Host.s_Objects.ToArray())
                if (go && go.activeInHierarchy && go.GetComponent<T>() is T found) return found;
            return null;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal readonly bool m_IsTemplate;
        public int layer;

        public GameObject(string name, params Type[] components) : this(name, false)
        {
            foreach (var type in components) AddComponent(type);
        }
        internal GameObject(string name, bool template)
        {
            this.name = name;
            m_IsTemplate = template;
            Attach(new Transform());
            if (!template) Host.s_Objects.Add(this);
        }

        internal bool IsLive => !m_IsTemplate && !m_Destroyed;
        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var before = activeInHierarchy;
            m_ActiveSelf = value;
            if (before != activeInHierarchy) SendActivation(this, value, true);
            // Unity sends OnTransformChildrenChanged only when children are added or removed; this
            // stub also sends it to the parent when a child's active flag changes, which marks a
            // parent LayoutGroup dirty.
            if (transform.parent != null) Messages.Send(transform.parent.gameObject, "OnTransformChildrenChanged");
        }

        /// <summary>Awake and OnEnable, or OnDisable, for a subtree whose activity in the hierarchy changed.</summary>
        internal static void SendActivation(GameObject go, bool active, bool root)
        {
            if (!go.IsLive || (!root && !go.m_ActiveSelf)) return;
            foreach (var behaviour in go.m_Components.OfType<Behaviour>().ToArray())
            {
                if (active) behaviour.BecameActive(); else behaviour.BecameInactive();
            }
            foreach (var child in go.transform.m_Children.ToArray()) SendActivation(child.gameObject, active, false);
        }

        internal T Attach<T>(T component) where T : Component
        {
            component.m_GameObject = this;
            m_Components.Add(component);
            return component;
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var needed = require.m_Type0;
                if (!needed.IsAbstract && GetComponent(needed) == null) AddComponent(needed);
            }
            var component = (Component)Activator.CreateInstance(type, true);
            if (component is Transform transform) return ReplaceTransform(transform);
            Attach(component);
            if (IsLive && activeInHierarchy && component is Behaviour behaviour) behaviour.BecameActive();
            return component;
        }

        /// <summary>A RectTransform takes the place of the plain Transform, with its parent and children.</summary>
        internal Transform ReplaceTransform(Transform replacement)
        {
            var old = transform;
            replacement.m_GameObject = this;
            replacement.m_Parent = old.m_Parent;
            replacement.m_LocalPosition = old.m_LocalPosition;
            replacement.m_LocalScale = old.m_LocalScale;
            replacement.m_Children.AddRange(old.m_Children);
            foreach (var child in old.m_Children) child.m_Parent = replacement;
            if (old.m_Parent != null) old.m_Parent.m_Children[old.m_Parent.m_Children.IndexOf(old)] = replacement;
            m_Components[0] = replacement;
            return replacement;
        }

        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(type.IsInstanceOfType); }
        public T GetComponent<T>() { return m_Components.OfType<T>().FirstOrDefault(); }
        public T[] GetComponents<T>() { return m_Components.OfType<T>().ToArray(); }

        /// <summary>Depth first from this object, over active objects only.</summary>
        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            var found = GetComponent<T>();
            if (found != null) return found;
            foreach (var child in transform.m_Children)
            {
                found = child.gameObject.GetComponentInChildren<T>();
                if (found != null) return found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        internal bool m_Awake, m_Started;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (m_Awake && gameObject.IsLive && gameObject.activeInHierarchy) Messages.Send(this, value ? "OnEnable" : "OnDisable");
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;

        internal void BecameActive()
        {
            if (!m_Awake)
            {
                m_Awake = true;
                Messages.Send(this, "Awake");
            }
            if (m_Enabled) Messages.Send(this, "OnEnable");
        }

        internal void BecameInactive()
        {
            if (m_Awake && m_Enabled) Messages.Send(this, "OnDisable");
        }

        internal bool Runs => m_Awake && m_Enabled && !m_Destroyed && gameObject.IsLive && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>
        /// Unity logs an error and returns null for a coroutine started on an inactive GameObject;
        /// this stub starts it anyway.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Host.s_Coroutines.Add(coroutine);
            coroutine.Step();
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine != null) routine.m_Done = true;
        }
    }

    /// <summary>`yield return null` waits one frame; a yielded IEnumerator runs nested.</summary>
    public sealed class Coroutine
    {
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour m_Owner;
        internal int m_LastFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal void Step()
        {
            m_LastFrame = Time.frameCount;
            while (!m_Done && m_Stack.Count > 0)
            {
                var top = m_Stack.Peek();
                if (!top.MoveNext()) { m_Stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { m_Stack.Push(nested); continue; }
                // Any other yielded value, a Coroutine included, waits one frame here; Unity waits
                // for a yielded Coroutine to finish.
                return;
            }
            m_Done = true;
        }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Only constructs the object here; Unity's CreateInstance also calls Awake and OnEnable on
        /// it.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)Activator.CreateInstance(typeof(T), true); }
    }

    /// <summary>Finds the messages (Awake, Update, ...) by name on a component's type and its bases.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> s_Cache = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(object target, string message)
        {
            var type = target.GetType();
            if (!s_Cache.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                s_Cache[(type, message)] = method;
            }
            if (method == null) return;
            try
            {
                method.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                // Rethrows the script's own exception, so one failing message ends RunFrame; Unity
                // logs it and goes on to the next object.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        internal static void Send(GameObject go, string message)
        {
            if (!go.IsLive) return;
            foreach (var behaviour in go.m_Components.OfType<Behaviour>().ToArray())
                if (behaviour.Runs) Send(behaviour, message);
        }
    }
}
