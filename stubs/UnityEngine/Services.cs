// Stand-in for the engine's services: Time, Debug, Application, Screen, SystemInfo, Input, Resources,
// PlayerPrefs (kept in a file that the host names), Social (the platform's leaderboards and
// achievements), RemoteSettings (the settings server) and ScreenCapture.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static bool echo = true;

        public static void Log(object message)
        {
            // Unity's Debug.Log always writes to the log; this one prints to the console, and only
            // while echo is true, which G.NewPath turns off.
            if (echo)
            {
                Console.WriteLine("  log: " + message);
            }
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static string persistentDataPath
        {
            // Unity returns a fixed per-app folder; here it is the folder of the current prefs
            // file.
            get { return Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.file)); }
        }
    }

    public static class Screen
    {
        public static bool autorotateToLandscapeLeft;
        public static bool autorotateToLandscapeRight;
        /// <summary>
        /// A fixed 1080, where Unity reports the real screen width.
        /// </summary>
        public static int width = 1080;
    }

    public static class SystemInfo
    {
        public static string deviceModel = "Stand-in phone";
    }

    public enum KeyCode
    {
        Escape
    }

    public static class Input
    {
        internal static HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static Vector3 mousePosition
        {
            get { return Engine.pointer; }
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Engine.loadResource(path);
        }

        public static T Load<T>(string path) where T : Object
        {
            return Engine.loadResource(path) as T;
        }
    }

    /// <summary>Values by key, written to the host's file on Save and when the app quits.</summary>
    public static class PlayerPrefs
    {
        internal static string file = "player.prefs";
        static Dictionary<string, JsonElement> values = new Dictionary<string, JsonElement>();

        internal static void open(string path)
        {
            file = path;
            string saved = File.Exists(path) ? File.ReadAllText(path) : string.Empty;
            // Unity keeps prefs in platform storage; this stub reads them as one JSON object from
            // the given file.
            values = saved.Length > 0 ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(saved) : new Dictionary<string, JsonElement>();
        }

        static void set(string key, object value)
        {
            values[key] = JsonSerializer.SerializeToElement(value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement value;
            return values.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.Number ? (int)value.GetDouble() : defaultValue;
        }

        public static float GetFloat(string key, float defaultValue = 0)
        {
            JsonElement value;
            return values.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.Number ? value.GetSingle() : defaultValue;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement value;
            return values.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            set(key, value);
        }

        public static void SetFloat(string key, float value)
        {
            set(key, value);
        }

        public static void SetString(string key, string value)
        {
            set(key, value);
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            values.Remove(key);
        }

        public static void Save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    /// <summary>The platform's game service: what was reported, by leaderboard and by achievement.</summary>
    public static class Social
    {
        public static Dictionary<string, long> reportedScores = new Dictionary<string, long>();
        public static Dictionary<string, double> reportedProgress = new Dictionary<string, double>();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            reportedScores[board] = score;
            Debug.Log("leaderboard " + board + ": " + score);
            // No platform service is reached: the value is only recorded and the callback always
            // gets true, where Unity's callback reports the real outcome.
            callback?.Invoke(true);
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            reportedProgress[achievementID] = progress;
            Debug.Log("achievement " + achievementID + ": " + progress);
            callback?.Invoke(true);
        }
    }

    /// <summary>The settings server: no server here, so only values a test puts in are served.</summary>
    public static class RemoteSettings
    {
        internal static Dictionary<string, int> values = new Dictionary<string, int>();

        public static int GetInt(string key, int defaultValue = 0)
        {
            int value;
            return values.TryGetValue(key, out value) ? value : defaultValue;
        }
    }

    /// <summary>No renderer: a capture is a blank placeholder image file.</summary>
    public static class ScreenCapture
    {
        public static void CaptureScreenshot(string filename)
        {
            File.WriteAllBytes(Path.Combine(Application.persistentDataPath, filename), new byte[0]);
        }
    }
}
