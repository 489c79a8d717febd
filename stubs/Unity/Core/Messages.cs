// Stand-in for Unity (script messages): finds Awake/Update/OnTriggerEnter2D/... by name on the runtime class,
// most-derived first, private included, so a derived non-override declaration hides the base one (as Unity does).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        break;
                    }
                }
            }
            cache[(type, name)] = found;
            return found;
        }

        /// <summary>Calls the message if the component declares it. An exception is logged and the frame goes on, as in Unity.
        /// A message returning IEnumerator (e.g. <c>IEnumerator Start()</c>) is started as a coroutine.</summary>
        internal static void Send(Component target, string name, object arg = null)
        {
            MethodInfo m = Find(target.GetType(), name);
            if (m == null)
            {
                return;
            }
            object result;
            try
            {
                object[] args = m.GetParameters().Length == 0 ? null : new[] { arg };
                result = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                LogException(e);
                return;
            }
            if (result is IEnumerator routine && target is MonoBehaviour mb)
            {
                mb.StartCoroutine(routine);
            }
        }

        internal static void LogException(Exception e)
        {
            Console.Error.WriteLine(e);
        }
    }
}
