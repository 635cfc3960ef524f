// Stand-in for Unity (UnityEngine): finds and calls script messages (Awake, Update, SendMessage targets...) by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        private const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        private static MethodInfo[] Candidates(Type type, string name)
        {
            if (!cache.TryGetValue((type, name), out MethodInfo[] found))
            {
                found = new MethodInfo[0];
                for (Type t = type; found.Length == 0 && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    found = t.GetMethods(Flags).Where(m => m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1).ToArray();
                }
                cache[(type, name)] = found;
            }
            return found;
        }

        private static MethodInfo Pick(Type type, string name, object arg)
        {
            MethodInfo[] c = Candidates(type, name);
            if (arg != null)
            {
                MethodInfo m = c.FirstOrDefault(x => x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(arg));
                if (m != null)
                {
                    return m;
                }
            }
            return c.FirstOrDefault(x => x.GetParameters().Length == 0) ?? c.FirstOrDefault();
        }

        internal static bool Has(Component c, string name)
        {
            return c is MonoBehaviour && Candidates(c.GetType(), name).Length > 0;
        }

        internal static bool Send(Component c, string name, object arg = null, bool startCoroutine = true)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb == null || mb.isDestroyed)
            {
                return false;
            }
            MethodInfo m = Pick(c.GetType(), name, arg);
            if (m == null)
            {
                return false;
            }
            object result = Invoke(mb, m, arg);
            if (startCoroutine && result is IEnumerator routine)
            {
                mb.StartCoroutine(routine, null);
            }
            return true;
        }

        internal static object Call(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = Pick(mb.GetType(), name, arg);
            return m == null ? null : Invoke(mb, m, arg);
        }

        private static object Invoke(MonoBehaviour mb, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new[] { arg ?? (pt.IsValueType ? Activator.CreateInstance(pt) : null) };
            }
            try
            {
                return m.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
            }
            return null;
        }

        internal static void Deliver(GameObject[] targets, string name, object value, SendMessageOptions options)
        {
            bool received = false;
            foreach (GameObject g in targets)
            {
                if (!g.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in g.components.ToArray())
                {
                    received |= Send(c, name, value);
                }
            }
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + name + " has no receiver!");
            }
        }
    }
}
