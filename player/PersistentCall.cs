using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Player
{
    /// <summary>
    /// A listener set in a prefab, as the inspector sets it: a method of an object of the prefab, called
    /// with no argument or with one fixed argument. Its fields are copied and re-pointed by Instantiate,
    /// and the event's listener is its own Invoke, so a copied window calls its own objects.
    /// Make one with Build.Call.
    /// </summary>
    public class PersistentCall : MonoBehaviour
    {
        public enum Argument { None, Object, Int, Bool }

        public UnityEngine.Object target;
        public string method;
        public Argument argument;
        public UnityEngine.Object objectArgument;
        public int intArgument;
        public bool boolArgument;

        public void Invoke()
        {
            object[] args = argument switch
            {
                Argument.Object => new object[] { objectArgument },
                Argument.Int => new object[] { intArgument },
                Argument.Bool => new object[] { boolArgument },
                _ => new object[0]
            };
            Type[] types = argument switch
            {
                Argument.Object => new[] { objectArgument != null ? objectArgument.GetType() : typeof(UnityEngine.Object) },
                Argument.Int => new[] { typeof(int) },
                Argument.Bool => new[] { typeof(bool) },
                _ => Type.EmptyTypes
            };
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public, null, types, null);
            m.Invoke(target, args);
        }

        /// <summary>The same call for an InputField's text event.</summary>
        public void Invoke(string text)
        {
            Invoke();
        }

        /// <summary>The same call for an EventTrigger entry.</summary>
        public void Invoke(BaseEventData eventData)
        {
            Invoke();
        }
    }
}
