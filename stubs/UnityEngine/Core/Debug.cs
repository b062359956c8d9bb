// Stand-in for Unity's Debug: writes the log to standard error and hands each entry to
// Application.logMessageReceived, as the Editor's console does.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error,
        Assert,
        Warning,
        Log,
        Exception
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Application.Write(LogType.Log, message?.ToString() ?? "Null", string.Empty);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Application.Write(LogType.Warning, message?.ToString() ?? "Null", string.Empty);
        }

        public static void LogError(object message)
        {
            Application.Write(LogType.Error, message?.ToString() ?? "Null", string.Empty);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Application.Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? string.Empty);
        }
    }
}
