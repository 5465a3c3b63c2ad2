// Stand-in for the engine's script message dispatch (Awake, Update, SendMessage, ...) behind UnityEngine (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // type -> method name -> candidate methods (most derived first)
        static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Cache = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();

        static MethodInfo[] Candidates(Type type, string name)
        {
            Dictionary<string, MethodInfo[]> byName;
            if (!s_Cache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo[]>();
                s_Cache[type] = byName;
            }
            MethodInfo[] found;
            if (!byName.TryGetValue(name, out found))
            {
                List<MethodInfo> list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                {
                    foreach (MethodInfo m in t.GetMethods(Flags))
                    {
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1)
                        {
                            list.Add(m);
                        }
                    }
                }
                found = list.ToArray();
                byName[name] = found;
            }
            return found;
        }

        internal static MethodInfo FindNoArg(Type type, string name)
        {
            foreach (MethodInfo m in Candidates(type, name))
            {
                if (m.GetParameters().Length == 0)
                {
                    return m;
                }
            }
            return null;
        }

        internal static bool Has(Type type, string name)
        {
            return FindNoArg(type, name) != null;
        }

        internal static MethodInfo FindCoroutineMethod(Type type, string name, bool hasArg)
        {
            MethodInfo best = null;
            foreach (MethodInfo m in Candidates(type, name))
            {
                if (!typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
                {
                    continue;
                }
                int n = m.GetParameters().Length;
                if ((n == 1) == hasArg)
                {
                    return m;
                }
                if (best == null)
                {
                    best = m;
                }
            }
            return best;
        }

        // Calls a no-argument message; exceptions are logged and kept in Engine.Errors. Returns whether the method exists.
        internal static bool Call(Object target, string name)
        {
            MethodInfo m = FindNoArg(target.GetType(), name);
            if (m == null)
            {
                return false;
            }
            Invoke(target, m, null);
            return true;
        }

        internal static void Invoke(Object target, MethodInfo m, object[] args)
        {
            object result;
            try
            {
                result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Engine.ReportException(e);
                return;
            }
            IEnumerator routine = result as IEnumerator;
            MonoBehaviour mb = target as MonoBehaviour;
            if (routine != null && mb != null && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                Coroutines.Start(mb, routine, null);
            }
        }

        // SendMessage: a method with that name taking the value (or nothing). Returns whether one was found.
        internal static bool Send(Component target, string name, object value)
        {
            MethodInfo noArg = null;
            foreach (MethodInfo m in Candidates(target.GetType(), name))
            {
                ParameterInfo[] ps = m.GetParameters();
                if (ps.Length == 1)
                {
                    Type pt = ps[0].ParameterType;
                    bool fits = value == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(value);
                    if (fits)
                    {
                        Invoke(target, m, new object[] { value });
                        return true;
                    }
                }
                else if (noArg == null)
                {
                    noArg = m;
                }
            }
            if (noArg != null)
            {
                Invoke(target, noArg, null);
                return true;
            }
            return false;
        }
    }
}
