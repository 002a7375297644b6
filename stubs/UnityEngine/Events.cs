// Stand-in for UnityEngine.Events (Unity engine): UnityAction delegates and invokable UnityEvents; every listener is a runtime one (there is no inspector).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Listeners are kept outside the event, so a copy made by Instantiate starts with none,
        // as Unity does not copy listeners added at runtime.
        private static readonly ConditionalWeakTable<UnityEventBase, List<Delegate>> s_Calls =
            new ConditionalWeakTable<UnityEventBase, List<Delegate>>();

        private List<Delegate> Calls
        {
            get { return s_Calls.GetValue(this, e => new List<Delegate>()); }
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        protected void RemoveCall(Delegate call)
        {
            if (call != null)
            {
                Calls.RemoveAll(d => d.Equals(call));
            }
        }

        // A snapshot, so listeners added or removed while invoking take effect from the next Invoke.
        protected Delegate[] GetCalls()
        {
            return Calls.ToArray();
        }

        public void RemoveAllListeners()
        {
            Calls.Clear();
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction call)
        {
            RemoveCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate d in GetCalls())
            {
                ((UnityAction)d)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            RemoveCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate d in GetCalls())
            {
                ((UnityAction<T0>)d)(arg0);
            }
        }
    }
}
