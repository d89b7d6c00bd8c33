// Stand-in for UnityEngine.Application (+ RuntimePlatform, LogType, the log callback): data folders and the
// identifier are set by the host (Host.Reset calls SetPaths); OpenURL is recorded, Quit sets Host.QuitCalled,
// Debug's lines reach logMessageReceived through RaiseLog, and the advertising id answers a fixed test id.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>The id RequestAdvertisingIdentifierAsync answers (a fixed test id).</summary>
        public const string TestAdvertisingId = "38400000-8cf0-11bd-b23e-10b96e40000d";

        public static string persistentDataPath { get; private set; } = Path.Combine(AppContext.BaseDirectory, "PersistentData");
        public static string streamingAssetsPath { get; private set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static string identifier { get; set; } = "com.company.game";
        public static string version { get; set; } = "1.0";
        /// <summary>The stand-in plays the Android build outside the editor; a test may set another platform.</summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;
        public static bool isEditor { get; set; }
        /// <summary>Every URL OpenURL was given, in order (stand-in record; cleared by Host.Reset).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static event LogCallback logMessageReceived;

        static Application() { Host.OnReset += () => OpenedUrls.Clear(); }

        /// <summary>Stand-in host hook: sets the data folders (creating the persistent one).</summary>
        public static void SetPaths(string persistentDataPath, string streamingAssetsPath)
        {
            Application.persistentDataPath = Path.GetFullPath(persistentDataPath).Replace('\\', '/').TrimEnd('/');
            Application.streamingAssetsPath = Path.GetFullPath(streamingAssetsPath).Replace('\\', '/').TrimEnd('/');
            Directory.CreateDirectory(Application.persistentDataPath);
        }

        /// <summary>Stand-in hook called by Debug for every logged line.</summary>
        public static void RaiseLog(string condition, string stackTrace, LogType type) => logMessageReceived?.Invoke(condition, stackTrace, type);

        public static void OpenURL(string url) => OpenedUrls.Add(url);

        public static void Quit() => Host.QuitCalled = true;

        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback callback)
        {
            callback?.Invoke(TestAdvertisingId, true, "");
            return true;
        }
    }
}
