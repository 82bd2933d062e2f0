/*
 * Writes timestamped log lines to one file per session under the app's persistent data folder. The
 * static constructor runs before the first log call. It makes the folder, deletes every existing
 * .log file there and creates an empty file named after the current UTC time. Each public method
 * turns its arguments into text and hands them to one of two writers, which append one line and
 * close the file again.
 */
using System;
using System.IO;
using UnityEngine;

public static class FileLogger {
    enum MessageType {
        Info,
        Warning,
        Error
    }

    static string logFilePath;
    const string logDir = "GameData/Logs";
    const string fileFormat = "log";

    static readonly string dirPath;

    static FileLogger() {
        dirPath = string.Format("{0}/{1}", Application.persistentDataPath, logDir);

        if (!Directory.Exists(dirPath)) {
            Directory.CreateDirectory(dirPath);
        }

        // Clearing last seesion logs
        string[] oldLogs = Directory.GetFiles(dirPath, "*." + fileFormat);
        foreach (string oldLog in oldLogs) {
            if (File.Exists(oldLog)) {
                File.Delete(oldLog);
            }
        }

        // The name follows day_month_year_hour_minute_second in UTC, so sessions started within
        // the same second share one file name.
        var fileName = string.Format("{0:dd_MM_yyyy_HH_mm_ss}", DateTime.UtcNow);
        logFilePath = string.Format("{0}/{1}.{2}", dirPath, fileName, fileFormat);

        if (!File.Exists(logFilePath)) {
            File.CreateText(logFilePath).Dispose();
        }
    }

    static string GetMessageTypeString(MessageType messageType) {
        switch (messageType) {
            case MessageType.Error:
                return "Error";
            case MessageType.Warning:
                return "Warning";
            case MessageType.Info:
                return "Info";
        }

        // Only reached for values outside the three enum members.
        return "Unknown";
    }

    static void WriteMessegeToFile(string message, MessageType messageType) {
        // A line reads "<UTC time> (Warning): text", or "<UTC time> in [context] (Warning): text"
        // when a context is given, and ends in CRLF on every platform.
        string logMessage = string.Format("{0} ({1}): {2}\r\n", DateTime.UtcNow, GetMessageTypeString(messageType), message);
        File.AppendAllText(logFilePath, logMessage);
    }

    static void WriteMessegeToFile(string message, string context, MessageType messageType) {
        string logMessage = string.Format("{0} in [{1}] ({2}): {3}\r\n", DateTime.UtcNow, context, GetMessageTypeString(messageType), message);
        File.AppendAllText(logFilePath, logMessage);
    }

    /// <summary>
    /// The message, and the context where given, must not be null, since ToString is called on them
    /// directly.
    /// </summary>
    public static void Log(object message) {
        WriteMessegeToFile(message.ToString(), MessageType.Info);
    }

    public static void Log(object message, object context) {
        WriteMessegeToFile(message.ToString(), context.ToString(), MessageType.Info);
    }

    public static void LogError(object message) {
        WriteMessegeToFile(message.ToString(), MessageType.Error);
    }

    public static void LogError(object message, object context) {
        WriteMessegeToFile(message.ToString(), context.ToString(), MessageType.Error);
    }

    public static void LogWarning(object message) {
        WriteMessegeToFile(message.ToString(), MessageType.Warning);
    }

    public static void LogWarning(object message, object context) {
        WriteMessegeToFile(message.ToString(), context.ToString(), MessageType.Warning);
    }
}
