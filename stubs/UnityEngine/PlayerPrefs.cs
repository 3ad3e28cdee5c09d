// Stand-in for the Unity engine: player preferences, kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        static string Path => System.IO.Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        static Dictionary<string, int> Load() =>
            File.Exists(Path) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(Path)) : new Dictionary<string, int>();

        public static void SetInt(string key, int value)
        {
            var prefs = Load();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            // Written to disk on every SetInt, where Unity waits for PlayerPrefs.Save or quit.
            File.WriteAllText(Path, JsonConvert.SerializeObject(prefs));
        }

        public static int GetInt(string key, int defaultValue = 0) => Load().TryGetValue(key, out int v) ? v : defaultValue;
    }
}
