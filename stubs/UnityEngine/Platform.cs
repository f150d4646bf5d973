// Stand-in for the Unity engine's platform types (GUI, Screen, SystemInfo, Handheld, Android bridge): plain working form that records calls; not Unity's code.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    /// <summary>Immediate-mode GUI: nothing is drawn; each Label/Box is recorded.</summary>
    public static class GUI
    {
        // Host side (not Unity API): "Box: text" / "Label: text" for each call, in order; tests may clear it.
        public static readonly List<string> Drawn = new List<string>();

        public static Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public static Color backgroundColor { get; set; } = new Color(1f, 1f, 1f, 1f);
        public static Color contentColor { get; set; } = new Color(1f, 1f, 1f, 1f);

        public static void Label(Rect position, string text)
        {
            lock (Drawn)
            {
                Drawn.Add("Label: " + text);
            }
        }

        public static void Box(Rect position, string text)
        {
            lock (Drawn)
            {
                Drawn.Add("Box: " + text);
            }
        }
    }

    /// <summary>A fixed 1280x720 screen.</summary>
    public static class Screen
    {
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class SystemInfo
    {
        /// <summary>Stable for this machine and user: SHA-1 hex of both names.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] hash = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                return Convert.ToHexString(hash).ToLowerInvariant();
            }
        }
    }

    public enum FullScreenMovieControlMode
    {
        Full = 0,
        CancelOnInput = 2
    }

    public static class Handheld
    {
        // Host side (not Unity API): the paths of the movies played, in order.
        public static readonly List<string> Movies = new List<string>();

        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode)
        {
            Movies.Add(path);
            return true;
        }
    }

    /// <summary>Host side (not Unity API): one recorded call on the Android bridge.</summary>
    public class AndroidCall
    {
        /// <summary>"new", "Call", "CallStatic" or "GetStatic".</summary>
        public string Kind;
        public string ClassName;
        /// <summary>Method or field name; null for "new".</summary>
        public string Member;
        public object[] Args;

        public override string ToString()
        {
            return Kind + " " + ClassName + (Member == null ? "" : "." + Member) + "(" + string.Join(", ", Args ?? new object[0]) + ")";
        }
    }

    /// <summary>No Java here: every call is recorded in Calls; results are default, or a new AndroidJavaObject for object types.</summary>
    public class AndroidJavaObject
    {
        // Host side (not Unity API): every call on any Android object or class, in order; tests may clear it.
        public static readonly List<AndroidCall> Calls = new List<AndroidCall>();

        /// <summary>Host side: the Java class (or, for returned objects, "class.member") this object stands for.</summary>
        public readonly string ClassName;

        public AndroidJavaObject(string className, params object[] args)
        {
            ClassName = className;
            Record("new", null, args);
        }

        // For classes and returned objects: no "new" is recorded.
        internal AndroidJavaObject(string className, bool record)
        {
            ClassName = className;
        }

        public void Call(string methodName, params object[] args)
        {
            Record("Call", methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            Record("Call", methodName, args);
            return Result<ReturnType>(methodName);
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            Record("CallStatic", methodName, args);
            return Result<ReturnType>(methodName);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            Record("GetStatic", fieldName, new object[0]);
            return Result<FieldType>(fieldName);
        }

        void Record(string kind, string member, object[] args)
        {
            lock (Calls)
            {
                Calls.Add(new AndroidCall { Kind = kind, ClassName = ClassName, Member = member, Args = args ?? new object[0] });
            }
        }

        T Result<T>(string member)
        {
            if (typeof(T) == typeof(AndroidJavaObject))
            {
                return (T)(object)new AndroidJavaObject(ClassName + "." + member, false);
            }
            return default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, false)
        {
        }
    }
}
