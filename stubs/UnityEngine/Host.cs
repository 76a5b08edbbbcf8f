// A plain stand-in for what the engine does around the scripts (UnityEngine), not the engine.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>Its members are the only ones in stubs/ that the engine itself lacks: the example and the tests play the host with them.</summary>
    public static class Host
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<Object> s_DestroyQueue = new List<Object>();

        /// <summary>
        /// One frame: Start, Update, coroutines, LateUpdate, dirty layout groups, dirty graphics' meshes,
        /// the objects queued by Destroy, and Time advances by deltaTime.
        /// </summary>
        public static void RunFrame(int count = 1)
        {
            for (var i = 0; i < count; i++)
            {
                Time.s_FrameCount++;
                foreach (var behaviour in Behaviours().Where(b => !b.m_Started))
                {
                    behaviour.m_Started = true;
                    Messages.Send(behaviour, "Start");
                }
                foreach (var behaviour in Behaviours().Where(b => b.m_Started)) Messages.Send(behaviour, "Update");
                foreach (var coroutine in s_Coroutines.ToArray())
                {
                    if (coroutine.m_Done || !coroutine.m_Owner || !coroutine.m_Owner.gameObject.activeInHierarchy) continue;
                    if (coroutine.m_LastFrame < Time.s_FrameCount) coroutine.Step();
                }
                s_Coroutines.RemoveAll(c => c.m_Done || !c.m_Owner);
                foreach (var behaviour in Behaviours().Where(b => b.m_Started)) Messages.Send(behaviour, "LateUpdate");
                foreach (var group in Behaviours().OfType<LayoutGroup>().Where(g => g.m_Dirty)) group.Rebuild();
                foreach (var graphic in Behaviours().OfType<Graphic>().Where(g => g.m_VerticesDirty)) graphic.Rebuild();
                foreach (var obj in s_DestroyQueue.ToArray()) DestroyNow(obj);
                s_DestroyQueue.Clear();
                Input.s_Released.Clear();
                Time.s_Time += Time.s_DeltaTime;
            }
        }

        static Behaviour[] Behaviours()
        {
            return s_Objects.ToArray().SelectMany(go => go.m_Components.OfType<Behaviour>()).Where(b => b.Runs).ToArray();
        }

        static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) GameObject.SendActivation(go, false, true);
                var parent = go.transform.m_Parent;
                parent?.m_Children.Remove(go.transform);
                go.transform.m_Parent = null;
                MarkDestroyed(go);
                if (parent != null) Messages.Send(parent.gameObject, "OnTransformChildrenChanged");
            }
            else if (obj is Component component)
            {
                component.gameObject.m_Components.Remove(component);
                component.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            s_Objects.Remove(go);
            foreach (var component in go.m_Components) component.m_Destroyed = true;
            foreach (var child in go.transform.m_Children) MarkDestroyed(child.gameObject);
        }

        /// <summary>Holds the key down until ReleaseKey.</summary>
        public static void PressKey(KeyCode key) { Input.s_Held.Add(key); }

        /// <summary>Input.GetKeyUp is true for the key during the next frame.</summary>
        public static void ReleaseKey(KeyCode key)
        {
            Input.s_Held.Remove(key);
            Input.s_Released.Add(key);
        }

        /// <summary>The triangle stream that the graphics step last built for the graphic.</summary>
        public static List<UIVertex> Mesh(Graphic graphic) { return graphic.m_Stream; }

        /// <summary>A new empty scene: every object goes at once, time and keys start again.</summary>
        public static void Reset()
        {
            foreach (var go in s_Objects.ToArray()) MarkDestroyed(go);
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            Input.s_Held.Clear();
            Input.s_Released.Clear();
            Time.s_Time = 0;
            Time.s_FrameCount = 0;
            EventSystem.current = null;
        }
    }
}
