// Stand-in for Unity's PlayerPrefs, Debug and Application: prefs kept in a plain text file (one
// "key<TAB>int|string<TAB>value" line each), read at first use and written by Save; the log and
// the device's part of OpenURL print to standard output. Not Unity's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private static Dictionary<string, object> values;

        /// <summary>Where the prefs are kept: playerprefs.txt in the working directory unless the host sets another path.</summary>
        public static string FilePath { get; set; } = "playerprefs.txt";

        private static Dictionary<string, object> Values => values ??= Load();

        private static Dictionary<string, object> Load()
        {
            Dictionary<string, object> loaded = new Dictionary<string, object>();
            if (File.Exists(FilePath))
            {
                foreach (string[] parts in File.ReadAllLines(FilePath).Select(line => line.Split('\t', 3)).Where(p => p.Length == 3))
                {
                    loaded[parts[0]] = parts[1] == "int" ? int.Parse(parts[2]) : parts[2];
                }
            }
            return loaded;
        }

        /// <summary>Forgets what was read, so the next use reads the file again, as a new launch does.</summary>
        internal static void Forget()
        {
            values = null;
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;

        public static void SetInt(string key, int value) => Values[key] = value;

        public static void SetString(string key, string value) => Values[key] = value;

        public static void DeleteKey(string key) => Values.Remove(key);

        public static void Save()
        {
            File.WriteAllLines(FilePath, Values.Select(p => p.Key + "\t" + (p.Value is int ? "int" : "string") + "\t" + p.Value));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        /// <summary>Reachable: the analytics stand-in needs no network.</summary>
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url)
        {
            Debug.Log("Open URL: " + url);
        }
    }
}
