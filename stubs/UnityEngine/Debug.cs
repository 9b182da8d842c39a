// Stand-in for Unity's UnityEngine.Debug: Log, LogWarning, LogError and LogException print to the console
// (errors and exceptions to standard error); the drawing helpers do nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        // Raised for every message (type, text): tests and the host may listen.
        public static event Action<LogType, string> MessageLogged;

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogWarning(object message) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
        public static void LogException(Exception exception, Object context) => Write(LogType.Exception, exception);

        static void Write(LogType type, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            switch (type)
            {
                case LogType.Log:
                    Console.Out.WriteLine(text);
                    break;
                case LogType.Warning:
                    Console.Out.WriteLine("Warning: " + text);
                    break;
                default:
                    Console.Error.WriteLine((type == LogType.Exception ? "Exception: " : "Error: ") + text);
                    break;
            }
            MessageLogged?.Invoke(type, text);
        }
    }

    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }
}
