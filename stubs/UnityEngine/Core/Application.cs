// Stand-in for Unity's UnityEngine.Application: plain values the host may set, the log event, OpenURL recorded.
using System.IO;

namespace UnityEngine
{
    public delegate void LogCallback(string condition, string stackTrace, LogType type);

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsPlayer = 2,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13
    }

    // Values as Unity numbers them (the game stores a language as this int).
    public enum SystemLanguage
    {
        Chinese = 6,
        English = 10,
        French = 14,
        German = 15,
        Italian = 21,
        Korean = 23,
        Russian = 30,
        Spanish = 34,
        Unknown = 42
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        static string dataFolder;

        public static event LogCallback logMessageReceived;

        // The folder for saves and PlayerPrefs: the host or a test sets it; created when read.
        public static string persistentDataPath
        {
            get
            {
                dataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "unity-standin-data");
                Directory.CreateDirectory(dataFolder);
                return dataFolder;
            }
            set { dataFolder = value; }
        }

        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static bool isEditor { get { return false; } }

        public static bool isMobilePlatform { get { return platform == RuntimePlatform.Android || platform == RuntimePlatform.IPhonePlayer; } }

        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static string version { get; set; } = "3.6.0";

        public static string identifier { get; set; } = "net.dalrivex.flatarmy";

        public static string unityVersion { get { return "2018.4.36f1"; } }

        public static int targetFrameRate { get; set; } = -1;

        public static bool runInBackground { get; set; }

        // The last URL given to OpenURL (nothing is opened).
        public static string LastOpenedUrl { get; set; }

        public static void OpenURL(string url) { LastOpenedUrl = url; }

        // Sends OnApplicationQuit to the live behaviours; the host decides when to stop.
        public static void Quit() { EngineLoop.SendToAll("OnApplicationQuit"); }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            logMessageReceived?.Invoke(condition, stackTrace, type);
        }

        internal static void Reset()
        {
            logMessageReceived = null;
            LastOpenedUrl = null;
            platform = RuntimePlatform.Android;
            systemLanguage = SystemLanguage.English;
            internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }
    }
}
