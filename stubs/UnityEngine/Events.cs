// A plain stand-in for the engine's events (UnityEngine.Events), not the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>The listeners run in the order they were added; a copy is taken, so a listener may change the list.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_Listeners = new List<Delegate>();

        public void RemoveAllListeners() { m_Listeners.Clear(); }
        internal Delegate[] Listeners => m_Listeners.ToArray();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_Listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in Listeners) call(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_Listeners.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in Listeners) call(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { m_Listeners.Add(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (UnityAction<T0, T1> call in Listeners) call(arg0, arg1); }
    }
}
