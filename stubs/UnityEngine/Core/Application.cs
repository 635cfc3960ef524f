// Stand-in for Unity (UnityEngine): Application (Android player, data folder, OpenURL, Quit) and its enums.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform
        {
            // Always Android here, whatever the host is; Unity reports the platform that is
            // actually running.
            get { return RuntimePlatform.Android; }
        }

        public static bool isPlaying
        {
            get { return true; }
        }

        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;

        public static string persistentDataPath
        {
            get
            {
                string env = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                string path = Path.GetFullPath(string.IsNullOrEmpty(env) ? "PersistentData" : env);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static void OpenURL(string url)
        {
            // Only prints the URL; Unity opens it with the system's handler.
            Console.Out.WriteLine("OpenURL: " + url);
        }

        public static void Quit()
        {
            if (!EngineLoop.QuitRequested)
            {
                EngineLoop.QuitRequested = true;
                EngineLoop.SendToAll("OnApplicationQuit", null);
            }
        }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        WindowsEditor = 7,
        IPhonePlayer = 8,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
        WebGLPlayer = 17
    }

    public enum ThreadPriority
    {
        Low = 0,
        BelowNormal = 1,
        Normal = 2,
        High = 4
    }
}
