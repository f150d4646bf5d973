// Stand-in for the Unity engine (UnityEngine): plain working form so the app's scripts run; not Unity's code.
using System.Collections.Generic;

namespace UnityEngine
{
    // Fed by the host (EngineHost.KeyDown, MouseDown, SetTouches ...); "this frame" flags last for the next Step.
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> up = new HashSet<KeyCode>();
        internal static readonly HashSet<int> mouseHeld = new HashSet<int>();
        internal static readonly HashSet<int> mouseDown = new HashSet<int>();
        internal static readonly HashSet<int> mouseUp = new HashSet<int>();
        internal static Touch[] currentTouches = new Touch[0];

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }

        public static bool GetMouseButton(int button) { return mouseHeld.Contains(button); }
        public static bool GetMouseButtonDown(int button) { return mouseDown.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return mouseUp.Contains(button); }

        public static Vector3 mousePosition { get; internal set; }

        public static int touchCount { get { return currentTouches.Length; } }
        public static Touch[] touches { get { return (Touch[])currentTouches.Clone(); } }
        public static Touch GetTouch(int index) { return currentTouches[index]; }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseDown.Clear();
            mouseUp.Clear();
            // Touches are cleared every frame here, so a finger is seen only while the host
            // supplies it again each frame; Unity reports a touch for every frame the finger stays
            // down.
            currentTouches = new Touch[0];
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            mouseHeld.Clear();
            mousePosition = new Vector3(0f, 0f, 0f);
        }
    }
}
