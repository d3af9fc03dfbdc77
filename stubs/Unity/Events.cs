// Stand-in for the Unity engine's events (UnityEngine.Events): UnityEvent and UnityAction.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>Listeners run in the order they were added; one added or removed during Invoke counts from the next Invoke.</summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private protected List<Delegate> listeners = new List<Delegate>();

        private protected void Add(Delegate d)
        {
            if (d != null)
                listeners.Add(d);
        }

        private protected void Remove(Delegate d)
        {
            int i = listeners.LastIndexOf(d);
            if (i >= 0)
                listeners.RemoveAt(i);
        }

        public void RemoveAllListeners() => listeners.Clear();
        /// <summary>
        /// Always 0 here, since this stub keeps no persistent (Inspector-set) listeners, while
        /// Unity counts the ones it deserialized.
        /// </summary>
        public int GetPersistentEventCount() => 0;
        public int ListenerCount => listeners.Count;

        private protected void Fire(Action<Delegate> call)
        {
            foreach (var d in listeners.ToArray())
                call(d);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() => Fire(d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) => Fire(d => ((UnityAction<T0>)d)(arg0));
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) => Fire(d => ((UnityAction<T0, T1>)d)(arg0, arg1));
    }

    /// <summary>
    /// The stub stops at three arguments, while Unity also has a four-argument UnityEvent to match
    /// the four-argument UnityAction above.
    /// </summary>
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) => Fire(d => ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2));
    }
}
