// Stand-in for the Unity engine (UnityEngine): plain working form so the app's scripts run; not Unity's code.
using System;

namespace UnityEngine
{
    // Writes to the console, keeps a line in EngineHost.Logs ("Log: ...", "Warning: ...", "Error: ...", "Exception: ...")
    // and raises Application.logMessageReceivedThreaded.
    public static class Debug
    {
        public static void Log(object message) { Write(LogType.Log, Text(message), ""); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Write(LogType.Warning, Text(message), ""); }
        public static void LogError(object message) { Write(LogType.Error, Text(message), ""); }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }

        static void Write(LogType type, string text, string stackTrace)
        {
            string line = type + ": " + text;
            lock (EngineHost.Logs) EngineHost.Logs.Add(line);
            Console.WriteLine(line);
            Application.RaiseLog(text, stackTrace, type);
        }
    }
}
