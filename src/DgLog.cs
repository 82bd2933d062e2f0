/*
 * Forwards log calls to the Unity console and to FileLogger, each behind its own static switch.
 * The switches are checked on every call. The first call that reaches FileLogger triggers its
 * static setup, which clears earlier log files and starts a new one.
 */
using System;
using UnityEngine;

public static class DgLog {
    /// <summary>
    /// Both switches start off and nothing in this class changes them, so every method here returns
    /// without output while both stay false.
    /// </summary>
    static bool enableLoggingToConsole = false;
    static bool enableLoggingToFile = false;

    public static void Log(object message) {
        if (enableLoggingToConsole) {
            Debug.Log(message);
        }

        // Console and file are independent, so with both switches on one call writes to both.
        if (enableLoggingToFile) {
            FileLogger.Log(message);
        }
    }

    public static void Log(object message, UnityEngine.Object context) {
        if (enableLoggingToConsole) {
            Debug.Log(message, context);
        }

        if (enableLoggingToFile) {
            FileLogger.Log(message, context);
        }
    }

    public static void LogWarning(object message, UnityEngine.Object context) {
        if (enableLoggingToConsole) {
            Debug.LogWarning(message);
        }

        if (enableLoggingToFile) {
            FileLogger.LogWarning(message);
        }
    }

    public static void LogWarning(object message) {
        if (enableLoggingToConsole) {
            Debug.LogWarning(message);
        }

        if (enableLoggingToFile) {
            FileLogger.LogWarning(message);
        }
    }

    public static void LogError(object message) {
        if (enableLoggingToConsole) {
            Debug.LogError(message);
        }

        if (enableLoggingToFile) {
            FileLogger.LogError(message);
        }
    }

    public static void LogError(object message, UnityEngine.Object context) {
        if (enableLoggingToConsole) {
            Debug.LogError(message);
        }

        if (enableLoggingToFile) {
            FileLogger.LogError(message, context);
        }
    }

    public static void LogAssertion(object message) {
        if (enableLoggingToConsole) {
        }
    }

    public static void LogAssertion(object message, UnityEngine.Object context) {
        if (enableLoggingToConsole) {
        }
    }

    public static void LogException(Exception exception) {
        if (enableLoggingToConsole) {
            Debug.LogException(exception);
        }
    }
}
