// Stand-in for the Unity player's services: Application, PlayerPrefs, Debug, Screen, JsonUtility
// and Unity's cloud RemoteSettings. Settings come from environment variables:
// UNITY_PERSISTENT_DATA_PATH, UNITY_ADVERTISING_ID and UNITY_REMOTE_SETTINGS_FILE.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaLocalAreaNetwork
    }

    public enum ScreenOrientation
    {
        Portrait
    }

    public static class Application
    {
        public delegate void AdvertisingIdentifierCallback(string advertisingId, bool trackingEnabled, string errorMsg);

        /// <summary>Where saved data lives; a test may point it at a folder of its own.</summary>
        public static string persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")
            ?? Path.Combine(Path.GetTempPath(), "TransportLayerPlayer");

        /// <summary>The device's advertising id; null when the device has none.</summary>
        public static string advertisingId = Environment.GetEnvironmentVariable("UNITY_ADVERTISING_ID");

        public static string identifier
        {
            get { return "com.studio.example"; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>Answers on the next frame, as a device does; false when the device has no id.</summary>
        public static bool RequestAdvertisingIdentifierAsync(AdvertisingIdentifierCallback delegateMethod)
        {
            if (string.IsNullOrEmpty(advertisingId))
            {
                return false;
            }
            string id = advertisingId;
            StandInHost.nextFrame += delegate () { delegateMethod(id, true, string.Empty); };
            return true;
        }
    }

    /// <summary>Kept in a file under Application.persistentDataPath, so a later start sees what an earlier one saved.</summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints = new Dictionary<string, int>();
            public Dictionary<string, string> strings = new Dictionary<string, string>();
        }

        private static Store store;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); }
        }

        private static Store Values
        {
            get
            {
                if (store == null)
                {
                    store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) : new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return Values.ints.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            string value;
            return Values.strings.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values.strings.Remove(key);
            Values.ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Values.ints.Remove(key);
            Values.strings[key] = value;
            Save();
        }

        public static bool HasKey(string key)
        {
            return Values.ints.ContainsKey(key) || Values.strings.ContainsKey(key);
        }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }

        private static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(store));
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Console.WriteLine(format, args);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            Console.WriteLine("Error: " + string.Format(format, args));
        }
    }

    public static class Screen
    {
        public static bool autorotateToPortrait = true;
        public static bool autorotateToPortraitUpsideDown;
        public static bool autorotateToLandscapeLeft;
        public static bool autorotateToLandscapeRight;
        public static ScreenOrientation orientation = ScreenOrientation.Portrait;
    }

    /// <summary>Public fields to JSON and back, enums as numbers, handed on to Newtonsoft.Json.</summary>
    public static class JsonUtility
    {
        public static string ToJson(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }
    }

    /// <summary>Unity's cloud remote settings, read from the local JSON object in UNITY_REMOTE_SETTINGS_FILE.</summary>
    public static class RemoteSettings
    {
        public delegate void UpdatedEventHandler();

        public static event UpdatedEventHandler Updated;

        public static string file = Environment.GetEnvironmentVariable("UNITY_REMOTE_SETTINGS_FILE");

        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = file != null && File.Exists(file)
                        ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            string value;
            return Values.TryGetValue(key, out value) ? value : string.Empty;
        }

        public static void ForceUpdate()
        {
            values = null;
            Console.WriteLine("RemoteSettings: updated from " + (file ?? "no file"));
            if (Updated != null)
            {
                Updated();
            }
        }
    }
}
