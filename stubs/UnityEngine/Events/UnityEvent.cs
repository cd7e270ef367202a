// Stand-in of Unity's UnityEvent family: runtime listeners (AddListener) and persistent listeners
// (added by the scene builder, called by method name, kept by Instantiate with their target remapped).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase : ICloneable4Instantiate
    {
        class PersistentCall
        {
            public Object target;
            public string methodName;
            public bool hasArgument;
            public object argument;
        }

        readonly List<PersistentCall> persistent = new List<PersistentCall>();
        protected readonly List<Delegate> runtime = new List<Delegate>();

        /// <summary>A listener set up in the scene: calls the public method `methodName` on `target`.</summary>
        public void AddPersistentListener(Object target, string methodName) =>
            persistent.Add(new PersistentCall { target = target, methodName = methodName });

        /// <summary>A listener set up in the scene: calls `methodName(argument)` on `target`.</summary>
        public void AddPersistentListener(Object target, string methodName, object argument) =>
            persistent.Add(new PersistentCall { target = target, methodName = methodName, hasArgument = true, argument = argument });



        protected void AddRuntime(Delegate d) { if (d != null) runtime.Add(d); }
        protected void RemoveRuntime(Delegate d) { int i = runtime.LastIndexOf(d); if (i >= 0) runtime.RemoveAt(i); }
        /// <summary>Removes the runtime listeners; the persistent ones stay, as in Unity.</summary>
        public void RemoveAllListeners() => runtime.Clear();

        // Persistent calls first, then the runtime listeners, as Unity does. Exceptions go to the caller.
        protected void InvokeAll(bool hasEventArg, object eventArg, Action<Delegate> callRuntime)
        {
            foreach (var call in persistent.ToArray())
            {
                if (call.target == null || string.IsNullOrEmpty(call.methodName)) continue;
                MethodInfo method = null;
                object[] args = null;
                foreach (var m in call.target.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (m.Name != call.methodName) continue;
                    var ps = m.GetParameters();
                    if (call.hasArgument)
                    {
                        if (ps.Length == 1 && (call.argument == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(call.argument)))
                        { method = m; args = new[] { call.argument }; break; }
                    }
                    else if (hasEventArg && ps.Length == 1 && (eventArg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(eventArg)))
                    { method = m; args = new[] { eventArg }; break; }
                    else if (ps.Length == 0 && method == null)
                    { method = m; args = Array.Empty<object>(); }
                }
                if (method == null)
                    throw new MissingMethodException(call.target.GetType().Name, call.methodName);
                try { method.Invoke(call.target, args); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
            foreach (var d in runtime.ToArray())
                callRuntime(d);
        }

        // Instantiate: a new event of the same type with the persistent listeners (targets remapped),
        // without the runtime listeners.
        object ICloneable4Instantiate.CloneWith(Func<object, object> remap)
        {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var call in persistent)
                copy.persistent.Add(new PersistentCall
                {
                    target = call.target == null ? null : remap(call.target) as Object,
                    methodName = call.methodName,
                    hasArgument = call.hasArgument,
                    argument = call.argument is Object o ? remap(o) : call.argument,
                });
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddRuntime(call);
        public void RemoveListener(UnityAction call) => RemoveRuntime(call);
        public void Invoke() => InvokeAll(false, null, d => ((UnityAction)d)());
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddRuntime(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveRuntime(call);
        public void Invoke(T0 arg0) => InvokeAll(true, arg0, d => ((UnityAction<T0>)d)(arg0));
    }
}
