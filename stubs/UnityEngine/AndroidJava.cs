// Stand-in for the engine's Android bridge (AndroidJavaClass, AndroidJavaObject): there is no Java runtime here, so every
// call is logged to standard error and answered as done (an object result is a new logged stand-in object).
using System;

namespace UnityEngine
{
    /// <summary>A Java object; calls on it are logged.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            this.className = className;
            Debug.Log("Android: new " + className + Args(args));
        }

        internal static string Args(object[] args) => "(" + string.Join(", ", Array.ConvertAll(args ?? new object[0], a => a?.ToString() ?? "null")) + ")";

        /// <summary>The answer to a call: a stand-in object for object results, the qualified name for string constants.</summary>
        T Answer<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(className + "." + member);
            }
            if (typeof(T) == typeof(string))
            {
                return (T)(object)(className + "." + member);
            }
            return default;
        }

        public void Call(string methodName, params object[] args) => Debug.Log("Android: " + className + "." + methodName + Args(args));

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return Answer<T>(methodName);
        }

        public void CallStatic(string methodName, params object[] args) => Debug.Log("Android: static " + className + "." + methodName + Args(args));

        public T CallStatic<T>(string methodName, params object[] args)
        {
            CallStatic(methodName, args);
            return Answer<T>(methodName);
        }

        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName);

        public void Dispose()
        {
        }
    }

    /// <summary>A Java class, for its static members.</summary>
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
