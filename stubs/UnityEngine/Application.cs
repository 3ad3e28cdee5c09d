// Stand-in for the Unity engine: the running player's paths and settings. Paths come from the environment
// variables UNITY_DATA_PATH and UNITY_PERSISTENT_DATA_PATH (read on every access), else folders under the working directory.
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork = 2 }

    public static class Application
    {
        static string Dir(string variable, string fallback) =>
            Environment.GetEnvironmentVariable(variable) is string v && v != "" ? v : Path.Combine(Directory.GetCurrentDirectory(), fallback);

        public static string dataPath => Dir("UNITY_DATA_PATH", "Data");
        public static string persistentDataPath => Dir("UNITY_PERSISTENT_DATA_PATH", "PersistentData");
        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
        /// <summary>Not a web page: no URL.</summary>
        public static string absoluteURL => "";
        public static bool isMobilePlatform => false;
        /// <summary>The player is running; there is no editor's edit mode.</summary>
        public static bool isPlaying => true;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
        public static string version => "1.0";
        public static string productName => "Player";
    }
}
