// Stand-in for Unity's UnityEngine.Application: the data folders (under the working directory, or where the
// environment variables UNITY_STREAMING_ASSETS / UNITY_PERSISTENT_DATA point), the version (UNITY_APP_VERSION,
// default "1.0.0"), the frame-rate setting, and Quit, which asks the host's loop to end (EngineLoop.QuitRequested).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string streamingAssetsPath => Folder("UNITY_STREAMING_ASSETS", "StreamingAssets");
        public static string persistentDataPath => Folder("UNITY_PERSISTENT_DATA", "PersistentData");

        public static string version
        {
            get
            {
                string v = Environment.GetEnvironmentVariable("UNITY_APP_VERSION");
                return string.IsNullOrEmpty(v) ? "1.0.0" : v;
            }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void Quit()
        {
            if (EngineLoop.QuitRequested) return;
            EngineLoop.QuitRequested = true;
            Engine.CallOnAllActive("OnApplicationQuit");
        }

        internal static void ResetState()
        {
            targetFrameRate = -1;
        }

        static string Folder(string variable, string defaultName)
        {
            string path = Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), defaultName);
            return Path.GetFullPath(path).Replace('\\', '/');
        }
    }
}
