// Stand-in for the Unity engine (UnityEngine): Debug, Application, Input, AndroidJavaClass, RemoteSettings, settings, GUI, attributes
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum LogType { Error = 0, Warning = 2, Log = 3, Exception = 4 }

    public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, Android = 11 }

    public static class Debug
    {
        public static void Log(object message) { Write(message, LogType.Log, ""); }
        public static void LogFormat(string format, params object[] args) { Log(string.Format(format, args)); }
        public static void LogWarning(object message) { Write(message, LogType.Warning, ""); }
        public static void LogError(object message) { Write(message, LogType.Error, ""); }
        /// <summary>
        /// The context is ignored here, while Unity uses it to link the message to that object in
        /// the Console.
        /// </summary>
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Write(exception.GetType().Name + ": " + exception.Message, LogType.Exception, exception.StackTrace ?? ""); }
        public static void LogException(Exception exception, Object context) { LogException(exception); }

        static void Write(object message, LogType type, string stackTrace)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(stackTrace.Length > 0 ? text + "\n" + stackTrace : text);
            Application.Raise(text, stackTrace, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        public static event LogCallback logMessageReceived;

        /// <summary>
        /// These are fixed values: the platform is always Android, isPlaying is always true and the
        /// version is always 1.0, while Unity reports the real running player.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }
        public static string version { get { return "1.0"; } }
        public static int targetFrameRate { get; set; } = -1;

        internal static void Raise(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived == null) return;
            foreach (LogCallback cb in logMessageReceived.GetInvocationList())
            {
                try { cb(condition, stackTrace, type); }
                catch (Exception e) { Console.Error.WriteLine(e); }
            }
        }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "Android Stand-in"; } }
    }

    public enum ShadowQuality { Disable = 0, HardOnly = 1, All = 2 }

    public static class QualitySettings
    {
        public static ShadowQuality shadows { get; set; } = ShadowQuality.All;
    }

    public enum TouchPhase { Began = 0, Moved = 1 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static Touch[] s_Touches = new Touch[0];

        // Stand-in-only: the touches the game sees from now on.
        public static void SetTouches(params Touch[] touches) { s_Touches = touches == null ? new Touch[0] : (Touch[])touches.Clone(); }

        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }
    }

    // Calls the public static methods of the C# type whose full name is the Java class name.
    public class AndroidJavaClass
    {
        readonly string m_ClassName;
        Type m_Type;

        public AndroidJavaClass(string className) { m_ClassName = className; }

        public void CallStatic(string methodName, params object[] args) { Invoke(methodName, args); }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            object r = Invoke(methodName, args);
            return r == null ? default(ReturnType) : (ReturnType)Convert.ChangeType(r, typeof(ReturnType));
        }

        object Invoke(string methodName, object[] args)
        {
            if (m_Type == null)
                foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                    if ((m_Type = asm.GetType(m_ClassName)) != null) break;
            // A plain Exception with a Java-style message is thrown here, while Unity throws
            // AndroidJavaException.
            if (m_Type == null) throw new Exception("java.lang.ClassNotFoundException: " + m_ClassName);
            foreach (MethodInfo m in m_Type.GetMethods(BindingFlags.Public | BindingFlags.Static))
                if (m.Name == methodName && m.GetParameters().Length == args.Length)
                    return m.Invoke(null, BindingFlags.DoNotWrapExceptions, null, args, null);
            throw new Exception("java.lang.NoSuchMethodError: " + m_ClassName + "." + methodName);
        }
    }

    // No server: the table stays empty.
    public static class RemoteSettings
    {
        public static event Action<bool, bool, int> Completed;
        internal static bool s_Fetched;

        /// <summary>
        /// Completed is raised at once, on the calling thread, with wasUpdatedFromServer and
        /// settingsChanged both false, while Unity fetches from its server and raises the event
        /// later.
        /// </summary>
        public static void ForceUpdate() { Completed?.Invoke(false, false, 0); }

        // Unity's own fetch at the start of a session, once the game has subscribed: there is no server.
        internal static void FetchOnce()
        {
            if (s_Fetched || Completed == null) return;
            s_Fetched = true;
            ForceUpdate();
        }
        public static bool HasKey(string key) { return false; }
        public static int GetInt(string key, int defaultValue = 0) { return defaultValue; }
    }

    // ---- immediate-mode GUI (no screen: nothing is drawn) ----
    public class GUIStyleState
    {
        public Texture2D background;
        public Color textColor;
    }

    public class GUIStyle
    {
        public GUIStyleState normal = new GUIStyleState();
        public int fontSize;
    }

    public static class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    // ---- attributes ----
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    /// <summary>
    /// The constructor arguments are dropped here, while Unity's Header and Range attributes keep
    /// them in public fields.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }
}

namespace UnityEngine.Advertisements
{
    internal static class Placeholder { }
}
