// Stand-in for the engine's script messages: finds Awake, Start, Update... on a script type by reflection (any access level), cached per type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>The message methods one script type declares (null where it has none).</summary>
    internal sealed class MessageTable
    {
        internal MethodInfo Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy;
        internal MethodInfo OnApplicationPause, OnApplicationFocus, OnMouseDown;
    }

    /// <summary>Looks up and calls message methods; an exception in one is logged and does not stop the frame, as in the engine.</summary>
    internal static class Messages
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Dictionary<Type, MessageTable> cache = new Dictionary<Type, MessageTable>();

        internal static MessageTable For(MonoBehaviour b)
        {
            Type type = b.GetType();
            if (!cache.TryGetValue(type, out MessageTable t))
            {
                t = new MessageTable
                {
                    Awake = Find(type, "Awake", 0),
                    OnEnable = Find(type, "OnEnable", 0),
                    Start = Find(type, "Start", 0),
                    Update = Find(type, "Update", 0),
                    FixedUpdate = Find(type, "FixedUpdate", 0),
                    LateUpdate = Find(type, "LateUpdate", 0),
                    OnDisable = Find(type, "OnDisable", 0),
                    OnDestroy = Find(type, "OnDestroy", 0),
                    OnApplicationPause = Find(type, "OnApplicationPause", 1),
                    OnApplicationFocus = Find(type, "OnApplicationFocus", 1),
                    OnMouseDown = Find(type, "OnMouseDown", 0)
                };
                cache[type] = t;
            }
            return t;
        }

        /// <summary>The nearest declaration of a method with that name and parameter count, below MonoBehaviour.</summary>
        static MethodInfo Find(Type type, string name, int parameters)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(Declared))
                {
                    if (m.Name == name && m.GetParameters().Length == parameters && !m.IsGenericMethodDefinition)
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        /// <summary>Calls a message; a message written as a coroutine (returning IEnumerator) is started as one.</summary>
        internal static void Call(MonoBehaviour b, MethodInfo m, object arg = null)
        {
            if (m == null)
            {
                return;
            }
            object result = Invoke(b, m, m.GetParameters().Length == 0 ? null : new[] { arg });
            if (result is IEnumerator routine && !b.destroyed && b.gameObjectField.activeInHierarchy)
            {
                Coroutines.Start(b, routine);
            }
        }

        static object Invoke(MonoBehaviour b, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(b, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, b);
                return null;
            }
        }
    }
}
