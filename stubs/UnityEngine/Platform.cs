// Stand-in for the Unity engine: application, screen, input, device and Android bridge, fed by the host.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum LogType { Error, Assert, Warning, Log, Exception }
    public enum KeyCode { None = 0, Escape = 27 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public static class Application
    {
        static string Here(string s) { return Path.Combine(Environment.CurrentDirectory, s); }
        public static string dataPath { get; set; } = Here("Assets");
        public static string streamingAssetsPath { get; set; } = Here("Assets/StreamingAssets");
        public static string persistentDataPath { get; set; } = Here("PersistentData");
        public static string temporaryCachePath { get; set; } = Here("TemporaryCache");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.WindowsEditor;
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        /// <summary>
        /// Fixed at true, whereas in Unity it is false in the editor outside play mode.
        /// </summary>
        public static bool isPlaying { get { return true; } }
        public static int targetFrameRate { get; set; }
        public static List<string> openedUrls { get; } = new List<string>();
        /// <summary>
        /// Only records the URL, whereas Unity hands it to the system to open.
        /// </summary>
        public static void OpenURL(string url) { openedUrls.Add(url); }

        // A blank 1x1 PNG; on the device (Android, iOS) the name is under persistentDataPath, elsewhere against the current directory.
        public static void CaptureScreenshot(string filename)
        {
            if (platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer) filename = persistentDataPath + "/" + filename.TrimStart('/');
            File.WriteAllBytes(Path.GetFullPath(filename), Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
        }

        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);
    }

    public static class Screen
    {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static int sleepTimeout { get; set; }
    }

    public static class SleepTimeout { public const int NeverSleep = -1; }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int fingerId { get; set; }
    }

    public static class Input
    {
        static Touch[] s_touches = new Touch[0];
        static readonly HashSet<KeyCode> s_held = new HashSet<KeyCode>(), s_down = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();

        public static Vector3 acceleration { get; set; }
        public static int touchCount { get { return s_touches.Length; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }
        public static bool GetKey(KeyCode key) { return s_held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_up.Contains(key); }

        public static void SetTouches(params Touch[] touches) { s_touches = touches ?? new Touch[0]; }
        public static void PressKey(KeyCode k) { if (s_held.Add(k)) s_down.Add(k); }
        public static void ReleaseKey(KeyCode k) { if (s_held.Remove(k)) s_up.Add(k); }
        internal static void EndFrame() { s_down.Clear(); s_up.Clear(); }
        internal static void Reset() { EndFrame(); s_held.Clear(); s_touches = new Touch[0]; acceleration = Vector3.zero; }
    }

    public static class Handheld
    {
        public static int vibrateCount;
        /// <summary>
        /// Only counts the call, whereas Unity makes the device vibrate.
        /// </summary>
        public static void Vibrate() { vibrateCount++; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        internal static void LogException(Exception e) { Console.WriteLine("Exception: " + e); }
    }

    public static class GL
    {
        /// <summary>
        /// An empty body, whereas Unity queues the callback to run on the render thread with this
        /// event ID.
        /// </summary>
        public static void IssuePluginEvent(IntPtr callback, int eventID) { }
    }

    // Calls reach the C# object the host registered for a Java class name; none registered throws, as off-device.
    public class AndroidJavaObject
    {
        static readonly Dictionary<string, object> s_hosts = new Dictionary<string, object>();
        public static void Register(string className, object host) { s_hosts[className] = host; }
        public static void Unregister(string className) { s_hosts.Remove(className); }

        readonly object m_obj;
        internal AndroidJavaObject(object obj) { m_obj = obj; }
        internal AndroidJavaObject(string className, bool isClass)
        {
            if (!s_hosts.TryGetValue(className, out m_obj)) throw new Exception("AndroidJavaClass " + className + ": no Java VM off-device");
        }

        public void Call(string methodName, params object[] args) { Invoke(methodName, args); }
        public ReturnType Call<ReturnType>(string methodName, params object[] args) { return Wrap<ReturnType>(Invoke(methodName, args)); }
        public FieldType GetStatic<FieldType>(string fieldName)
        {
            const BindingFlags f = BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
            var t = m_obj as Type ?? m_obj.GetType();
            var fi = t.GetField(fieldName, f);
            var v = fi != null ? fi.GetValue(m_obj) : t.GetProperty(fieldName, f).GetValue(m_obj, null);
            return Wrap<FieldType>(v);
        }

        object Invoke(string name, object[] args)
        {
            args = args ?? new object[0];
            var t = m_obj as Type ?? m_obj.GetType();
            // The first public method with the right name and argument count is taken, whatever
            // the argument types, whereas Unity picks the Java method by a signature built from
            // the argument types.
            var m = t.GetMethods().First(x => x.Name == name && x.GetParameters().Length == args.Length);
            try { return m.Invoke(m.IsStatic ? null : m_obj, args); }
            catch (TargetInvocationException e) { ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
        }

        static T Wrap<T>(object v)
        {
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)(v == null ? null : new AndroidJavaObject(v));
            return v == null ? default(T) : v is T t ? t : (T)Convert.ChangeType(v, typeof(T));
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}
