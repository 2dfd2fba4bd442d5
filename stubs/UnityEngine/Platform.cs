// Stand-in for Unity's platform side: Application, Screen, SystemInfo, Input, Debug, Android interop, the editor attributes and enums.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        // The folder named by GAME_DATA_DIR, else "data" under the current directory; made if missing.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? "data" : dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        /// <summary>
        /// These values are fixed in this stub, whereas Unity reports the app's set version, the
        /// platform it runs on and the device's language.
        /// </summary>
        public static string version { get { return "1.0"; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }

        /// <summary>
        /// Only writes a log line here; Unity hands the URL to the system to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed sizes and dpi in this stub; Unity reports the current screen, and dpi may be 0
        /// where the device does not give it.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static float dpi { get { return 160; } }
        /// <summary>
        /// Only stored in this stub; setting it in Unity changes whether the device screen may dim
        /// and sleep.
        /// </summary>
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed values in this stub; Unity reads these from the device, and batteryLevel is -1
        /// where no battery level is available.
        /// </summary>
        public static float batteryLevel { get { return 1f; } }
        public static BatteryStatus batteryStatus { get { return BatteryStatus.Full; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
        public static string deviceModel { get { return "Stand-in device"; } }
        public static string operatingSystem { get { return Environment.OSVersion.ToString(); } }
    }

    // Input as the host gives it: the Set...ForNextFrame calls hold for the next Tick only.
    public static class Input
    {
        private static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>(), keys = new HashSet<KeyCode>();
        private static readonly HashSet<int> downNext = new HashSet<int>(), down = new HashSet<int>();
        private static readonly HashSet<int> upNext = new HashSet<int>(), up = new HashSet<int>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) { return keys.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return down.Contains(button); }
        public static bool GetMouseButtonUp(int button) { return up.Contains(button); }

        public static void SetKeyDownForNextFrame(KeyCode key) { keysNext.Add(key); }
        public static void SetMouseButtonDownForNextFrame(int button) { downNext.Add(button); }
        public static void SetMouseButtonUpForNextFrame(int button) { upNext.Add(button); }

        internal static void BeginFrame()
        {
            Move(keysNext, keys);
            Move(downNext, down);
            Move(upNext, up);
        }

        internal static void EndFrame()
        {
            keys.Clear();
            down.Clear();
            up.Clear();
        }

        internal static void Clear()
        {
            EndFrame();
            keysNext.Clear();
            downNext.Clear();
            upNext.Clear();
            mousePosition = Vector3.zero;
        }

        private static void Move<T>(HashSet<T> from, HashSet<T> to)
        {
            to.UnionWith(from);
            from.Clear();
        }
    }

    // Each call prints one line to standard output.
    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void LogWarning(object message) { Console.Out.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Out.WriteLine("Error: " + message); }
    }

    // Java calls are logged, not run: "[Android] class.method(args)". A static string field reads as
    // its own name, a static object field as an object of that name.
    public class AndroidJavaObject
    {
        private readonly string className;

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args) { Log(methodName, args); }
        public T Call<T>(string methodName, params object[] args) { Log(methodName, args); return Blank<T>(""); }
        public T GetStatic<T>(string fieldName) { return Blank<T>(fieldName); }

        private void Log(string methodName, object[] args)
        {
            Debug.Log("[Android] " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        private static T Blank<T>(string name)
        {
            if (typeof(T) == typeof(string))
                return (T)(object)name;
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(name) : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }

    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }

    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum RuntimePlatform
    {
        Android = 11
    }

    public enum SystemLanguage
    {
        English = 10,
        Spanish = 34
    }

    public enum BatteryStatus
    {
        Unknown,
        Charging,
        Discharging,
        NotCharging,
        Full
    }

    public enum DeviceType
    {
        Unknown,
        Handheld,
        Console,
        Desktop
    }
}
