// Stand-in for the Unity engine (UnityEngine): plain working form so the app's scripts run; not Unity's code.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceivedThreaded;

        // Host-readable: true once the app asked to quit.
        public static bool quitCalled { get; internal set; }

        public static void Quit() { quitCalled = true; }

        public static bool isEditor { get { return false; } }

        public static string loadedLevelName { get { return SceneManagement.SceneManager.activeName; } }

        public static int targetFrameRate { get; set; } = -1;

        // APP_DATA_DIR when set, else a folder under the temp dir.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("APP_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "unity-standin-data");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceivedThreaded;
            if (handler == null) return;
            try { handler(condition, stackTrace, type); }
            catch (Exception e) { Console.WriteLine("log handler failed: " + e.Message); }
        }

        internal static void Reset()
        {
            quitCalled = false;
            targetFrameRate = -1;
            logMessageReceivedThreaded = null;
        }
    }
}
