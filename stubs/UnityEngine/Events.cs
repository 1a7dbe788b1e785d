// Stand-in for the engine's UnityEngine.Events: UnityEvent with its listeners. Listeners added while a scene is
// built stand for the calls a scene file wires, so Instantiate copies them (see Clone in Object.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal readonly List<Delegate> m_Calls = new List<Delegate>(), m_Persistent = new List<Delegate>();
        internal void Add(Delegate call) { m_Calls.Add(call); if (Engine.Loading) m_Persistent.Add(call); }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { Add(call); }
        public void Invoke() { foreach (UnityAction a in m_Calls.ToArray()) a(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in m_Calls.ToArray()) a(arg0); }
    }
}
