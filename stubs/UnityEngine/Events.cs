// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    /// <summary>
    /// Keeps its listeners in order; Invoke calls a snapshot, so listeners may add or remove others while it runs.
    /// Instantiate copies an event through ICloneRemap, so that listeners on objects inside the copy point at their copies.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase : ICloneRemap
    {
        internal List<Delegate> listeners = new List<Delegate>();

        protected void AddDelegate(Delegate d)
        {
            if (d != null)
            {
                listeners.Add(d);
            }
        }

        protected void RemoveDelegate(Delegate d)
        {
            int i = listeners.FindIndex(x => x.Equals(d));
            if (i >= 0)
            {
                listeners.RemoveAt(i);
            }
        }

        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>Listeners set in a scene or prefab; this stand-in has only runtime listeners.</summary>
        public int GetPersistentEventCount() => 0;

        protected Delegate[] Snapshot() => listeners.ToArray();

        /// <summary>A copy of this event whose listeners are re-bound to map(target) (the copy of their target, or the same one).</summary>
        object ICloneRemap.CloneWith(Func<object, object> remap)
        {
            var copy = (UnityEventBase)MemberwiseClone();
            copy.listeners = new List<Delegate>();
            foreach (Delegate d in listeners)
            {
                object target = d.Target;
                object newTarget = target == null ? null : remap(target);
                copy.listeners.Add(newTarget == null || ReferenceEquals(newTarget, target)
                    ? d
                    : Delegate.CreateDelegate(d.GetType(), newTarget, d.Method));
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);
        public void RemoveListener(UnityAction call) => RemoveDelegate(call);
        public void Invoke()
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);
        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (Delegate d in Snapshot())
            {
                ((UnityAction<T0, T1>)d)(arg0, arg1);
            }
        }
    }
}
