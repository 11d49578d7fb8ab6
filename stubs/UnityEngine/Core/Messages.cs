// Stand-in helper for UnityEngine's script messages: finds methods by name, private and inherited, cached per type (headless; see README).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> cache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();

        // Every method of that name with at most one parameter, the most derived first.
        static MethodInfo[] Methods(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo[] found;
            if (cache.TryGetValue(key, out found)) return found;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(Flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) list.Add(m);
            return cache[key] = list.ToArray();
        }

        internal static MethodInfo Find(Type type, string name, object value)
        {
            MethodInfo none = null, one = null;
            foreach (MethodInfo m in Methods(type, name)) {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 0) { if (none == null) none = m; }
                else if (one == null && (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value))) one = m;
            }
            return value != null ? one ?? none : none ?? one;
        }

        internal static MethodInfo Lifecycle(Type type, string name) { return Find(type, name, null); }

        // Calls a message; an IEnumerator result runs as a coroutine. Exceptions are logged as Unity does.
        internal static void Call(MonoBehaviour b, MethodInfo m, object value)
        {
            if (m == null || b.destroyed) return;
            object result;
            try {
                result = m.Invoke(b, m.GetParameters().Length == 0 ? null : new[] { value });
            } catch (Exception e) {
                Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e);
                return;
            }
            var routine = result as IEnumerator;
            if (routine != null) b.StartCoroutine(routine);
        }

        internal static void Call(MonoBehaviour b, string name) { Call(b, Lifecycle(b.GetType(), name), null); }

        internal static Action Action(MonoBehaviour b, string name)
        {
            MethodInfo m = Lifecycle(b.GetType(), name);
            if (m == null) return null;
            if (m.ReturnType == typeof(void) && m.GetParameters().Length == 0) return (Action)Delegate.CreateDelegate(typeof(Action), b, m);
            return () => Call(b, m, null);
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            if (!go || !go.activeInHierarchy) return false;
            bool got = false;
            foreach (Component c in go.components.ToArray()) {
                var b = c as MonoBehaviour;
                if (b == null || b.destroyed) continue;
                MethodInfo m = Find(b.GetType(), name, value);
                if (m == null) continue;
                got = true;
                Call(b, m, value);
            }
            return got;
        }

        internal static void Require(bool got, GameObject go, string name, SendMessageOptions options)
        {
            if (!got && options == SendMessageOptions.RequireReceiver && go.activeInHierarchy)
                Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }
}
