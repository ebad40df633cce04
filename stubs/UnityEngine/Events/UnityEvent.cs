// Stand-in for Unity's events (UnityEngine.Events): UnityEvent and UnityAction, real. Not Unity itself.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>Runtime listeners, called in order. Scenes here wire no inspector (persistent) listeners;
    /// a clone made by Instantiate gets a fresh empty event of the same type.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        readonly List<Delegate> calls = new List<Delegate>();

        internal void Add(Delegate call) { if (call != null) calls.Add(call); }
        public void RemoveAllListeners() => calls.Clear();
        public int GetPersistentEventCount() => 0;

        /// <summary>Calls the listeners present when the call starts; one that throws is logged and the rest still run.</summary>
        internal void Each<T>(Action<T> call) where T : Delegate
        {
            foreach (T d in calls.ToArray())
            {
                try { call(d); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void Invoke() => Each<UnityAction>(a => a());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void Invoke(T0 arg0) => Each<UnityAction<T0>>(a => a(arg0));
    }
}
