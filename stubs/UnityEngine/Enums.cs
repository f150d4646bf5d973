// Stand-in for the Unity engine (UnityEngine): plain working form so the app's scripts run; not Unity's code.
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    // Only the keys the app reads (values are the keys' character codes).
    public enum KeyCode { None = 0, Escape = 27, Space = 32, A = 97, D = 100, Q = 113 }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }
}
