// Stand-in for UnityEngine (Unity engine core): Time, Debug, Application and their enums.
using System;
using System.IO;

namespace UnityEngine
{
    /// <summary>Frame clocks. They follow the host's stepped frames (EngineHost.FrameTime each), so runs repeat exactly.</summary>
    public class Time
    {
        internal static double s_Time;
        internal static double s_Unscaled;
        internal static float s_DeltaTime;
        internal static bool s_InFixedUpdate;
        internal const float FixedDeltaTime = 0.02f;

        /// <summary>Game time in seconds at the start of this frame (scaled by timeScale).</summary>
        public static float time { get { return (float)s_Time; } }

        /// <summary>Game seconds of this frame (the fixed step inside FixedUpdate).</summary>
        public static float deltaTime { get { return s_InFixedUpdate ? FixedDeltaTime : s_DeltaTime; } }

        public static float unscaledTime { get { return (float)s_Unscaled; } }

        public static float unscaledDeltaTime { get { return EngineHost.FrameTime; } }

        /// <summary>Seconds since start on the stepped clock, not affected by timeScale.</summary>
        public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }

        public static float timeScale { get; set; } = 1f;
    }

    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4,
    }

    /// <summary>Logging; every message goes to EngineHost.Log (or the console when nobody listens).</summary>
    public sealed class Debug
    {
        public static void Log(object message)
        {
            EngineHost.Write(LogType.Log, ToText(message));
        }

        public static void LogFormat(string format, params object[] args)
        {
            EngineHost.Write(LogType.Log, string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            EngineHost.Write(LogType.Warning, ToText(message));
        }

        public static void LogError(object message)
        {
            EngineHost.Write(LogType.Error, ToText(message));
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            EngineHost.Write(LogType.Error, string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            EngineHost.Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message + "\n" + exception.StackTrace);
        }

        /// <summary>Draws a line in the editor's scene view only; a player build shows nothing.</summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration)
        {
        }

        private static string ToText(object message)
        {
            return message == null ? "Null" : message.ToString();
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English,
        Estonian, Faroese, Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian,
        Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian,
        Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified,
        ChineseTraditional, Unknown,
    }

    /// <summary>The running player: an Android device whose folders and identity the host sets.</summary>
    public class Application
    {
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

        public static bool isEditor { get { return false; } }

        public static bool isMobilePlatform { get { return true; } }

        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(EngineHost.PersistentDataPath);
                return EngineHost.PersistentDataPath;
            }
        }

        public static string streamingAssetsPath { get { return EngineHost.StreamingAssetsPath; } }

        public static string version { get { return EngineHost.Version; } }

        public static string identifier { get { return EngineHost.Identifier; } }

        public static SystemLanguage systemLanguage { get { return EngineHost.SystemLanguage; } }

        /// <summary>Asks the player to quit (EngineHost.QuitRequested), as Unity does at the end of the frame.</summary>
        public static void Quit()
        {
            EngineHost.QuitRequested = true;
        }

        /// <summary>Hands the URL to the device (recorded in EngineHost.OpenedURLs).</summary>
        public static void OpenURL(string url)
        {
            EngineHost.OpenedURLs.Add(url);
        }
    }
}
