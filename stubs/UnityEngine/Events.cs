// Stand-in for UnityEngine.Events: UnityAction delegates and UnityEvent with runtime listeners
// (AddListener/RemoveListener/RemoveAllListeners/Invoke) and, apart from them, the persistent calls a scene sets
// (Host.AddSceneCall): the listener calls leave them in place, Invoke calls them first, as Unity does. Instantiate
// copies an event with its calls, re-pointed to the copy when they (or their argument) target an object of the
// copied hierarchy.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public abstract class UnityEventBase
    {
        internal List<Delegate> _calls = new List<Delegate>();
        internal List<(Delegate call, object[] args)> _sceneCalls = new List<(Delegate, object[])>();
        public void RemoveAllListeners() => _calls.Clear();
        protected void Add(Delegate d) { if (d != null) _calls.Add(d); }
        protected void Remove(Delegate d) { int i = _calls.LastIndexOf(d); if (i >= 0) _calls.RemoveAt(i); }
        protected Delegate[] Calls => _calls.ToArray();

        /// <summary>The scene's calls: each with its own arguments when it has them, else the event's (none for a
        /// call without parameters).</summary>
        protected void InvokeSceneCalls(params object[] eventArgs)
        {
            foreach (var (call, args) in _sceneCalls.ToArray())
            {
                try { call.DynamicInvoke(call.Method.GetParameters().Length == 0 ? null : args.Length > 0 ? args : eventArgs); }
                catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException ?? e).Throw(); }
            }
        }

        internal UnityEventBase CloneWith(Func<Delegate, Delegate> remap, Func<object, object> remapArg)
        {
            var e = (UnityEventBase)MemberwiseClone();
            e._calls = _calls.Select(remap).ToList();
            e._sceneCalls = _sceneCalls.Select(c => (remap(c.call), c.args.Select(remapArg).ToArray())).ToList();
            return e;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { InvokeSceneCalls(); foreach (UnityAction c in Calls) c(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { InvokeSceneCalls(arg0); foreach (UnityAction<T0> c in Calls) c(arg0); }
    }

    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1) { InvokeSceneCalls(arg0, arg1); foreach (UnityAction<T0, T1> c in Calls) c(arg0, arg1); }
    }

    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => Add(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => Remove(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokeSceneCalls(arg0, arg1, arg2); foreach (UnityAction<T0, T1, T2> c in Calls) c(arg0, arg1, arg2); }
    }
}
