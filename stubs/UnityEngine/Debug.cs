// Stand-in for UnityEngine.Debug: the log, written to standard error.
using System;

namespace UnityEngine
{
    /// <summary>Writes log lines to standard error.</summary>
    public static class Debug
    {
        /// <summary>
        /// Every level goes to standard error as one plain line under a lock, with no stack trace
        /// and no log-message event raised.
        /// </summary>
        static readonly object gate = new object();

        static void Write(string level, object message, Object context)
        {
            string text = (level == null ? "" : level + ": ") + (message ?? "Null") + (context is null ? "" : " [" + context.name + "]");
            lock (gate)
            {
                Console.Error.WriteLine(text);
            }
        }

        public static void Log(object message) => Write(null, message, null);

        public static void Log(object message, Object context) => Write(null, message, context);

        public static void LogWarning(object message) => Write("Warning", message, null);

        public static void LogWarning(object message, Object context) => Write("Warning", message, context);

        public static void LogError(object message) => Write("Error", message, null);

        public static void LogError(object message, Object context) => Write("Error", message, context);

        public static void LogException(Exception exception) => Write("Exception", exception, null);

        public static void LogException(Exception exception, Object context) => Write("Exception", exception, context);
    }
}
