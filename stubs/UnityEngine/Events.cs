// Stand-in for UnityEngine.Events: UnityEvent keeps the listeners code adds (runtime listeners
// are not serialized, so Instantiate does not copy them, as in Unity) and the persistent calls a
// prefab line gives it (copied by Instantiate onto the copied target).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class PersistentCall { public Object target; public string methodName; }

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> m_listeners = new List<Delegate>();
        public void RemoveAllListeners() { m_listeners.Clear(); }
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        internal void InvokePersistent()
        {
            foreach (var p in m_PersistentCalls.ToArray())
            {
                try { if (p.target != null) p.target.GetType().GetMethod(p.methodName, Type.EmptyTypes).Invoke(p.target, null); }
                catch (System.Reflection.TargetInvocationException e) { Host.LogException(e.InnerException, p.target); }
            }
        }
        internal void InvokeAll(params object[] args)
        {
            foreach (var d in m_listeners.ToArray()) d.DynamicInvoke(args);
        }
        public int ListenerCount { get { return m_listeners.Count; } }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction call) { m_listeners.Remove(call); }
        public void Invoke() { InvokePersistent(); foreach (var d in m_listeners.ToArray()) ((UnityAction)d)(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (var d in m_listeners.ToArray()) ((UnityAction<T0>)d)(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) { m_listeners.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_listeners.Remove(call); }
        public void Invoke(T0 arg0, T1 arg1) { foreach (var d in m_listeners.ToArray()) ((UnityAction<T0, T1>)d)(arg0, arg1); }
    }
}
