// Stand-in for the Unity engine (which can't run here): time, screen, touch input, logging,
// PlayerPrefs, Application, Resources, inspector attributes, assets and Analytics.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {

    public static class Time {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
    }

    // Settable by the host; 1080 x 1920 by default.
    public static class Screen {
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    // One finger at most, set by the host for one frame at a time.
    public static class Input {
        internal static Touch? current;

        public static int touchCount { get { return current.HasValue ? 1 : 0; } }

        public static Touch GetTouch(int index) {
            if (index != 0 || !current.HasValue) throw new ArgumentException("Index out of bounds.");
            return current.Value;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.WriteLine(message);
        }

        public static void LogError(object message) {
            Console.Error.WriteLine(message);
        }
    }

    // Ints kept in <persistentDataPath>/PlayerPrefs.txt, written on every change and read on first
    // use (again after EngineHost.Reset).
    public static class PlayerPrefs {
        private static Dictionary<string, int> values;
        private static string loadedFrom;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); } }

        static Dictionary<string, int> Values {
            get {
                string path = FilePath;
                if (values != null && loadedFrom == path) return values;
                values = new Dictionary<string, int>();
                loadedFrom = path;
                if (File.Exists(path)) {
                    foreach (string line in File.ReadAllLines(path)) {
                        int tab = line.LastIndexOf('\t');
                        int value;
                        if (tab > 0 && int.TryParse(line.Substring(tab + 1), out value)) values[line.Substring(0, tab)] = value;
                    }
                }
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) {
            int value;
            return Values.TryGetValue(key, out value) ? value : defaultValue;
        }

        public static void SetInt(string key, int value) {
            Values[key] = value;
            // This stub writes the whole file on every SetInt, unlike Unity, which keeps changes
            // in memory until Save is called or the application quits.
            Save();
        }

        public static bool HasKey(string key) {
            return Values.ContainsKey(key);
        }

        public static void Save() {
            File.WriteAllLines(FilePath, Values.Select(kv => kv.Key + "\t" + kv.Value));
        }

        internal static void ForgetMemory() {
            values = null;
        }
    }

    public enum SystemLanguage { Chinese, Dutch, English, French, German, Italian, Japanese, Portuguese, Russian, Spanish }

    public static class Application {
        // $PERSISTENT_DATA_PATH, else ./PersistentData; created when missing.
        public static string persistentDataPath {
            get {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                path = Path.GetFullPath(string.IsNullOrEmpty(path) ? "PersistentData" : path);
                Directory.CreateDirectory(path);
                return path;
            }
        }

        // Settable by the host; English by default.
        public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;

        // The host only runs the game, so it is always in play mode.
        public static bool isPlaying { get { return true; } }
    }

    public class TextAsset : Object {
        public TextAsset(string text) {
            this.text = text;
        }

        public string text { get; private set; }
    }

    public class Material : Object { }

    public static class Resources {
        // A TextAsset from <output dir>/Resources/<path>.csv or .txt; null when there is none.
        public static T Load<T>(string path) where T : Object {
            // Only TextAsset or a base type of it can be loaded here; any other type, such as
            // Material, gives null, where Unity would load that asset.
            if (!typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            string basePath = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            foreach (string extension in new[] { ".csv", ".txt" }) {
                if (File.Exists(basePath + extension)) {
                    return new TextAsset(File.ReadAllText(basePath + extension)) { name = Path.GetFileName(path) } as T;
                }
            }
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute {
        public readonly string header;

        public HeaderAttribute(string header) {
            this.header = header;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute {
        public readonly float min;
        public readonly float max;

        public RangeAttribute(float min, float max) {
            this.min = min;
            this.max = max;
        }
    }

    // AddComponent adds the required component first when the object lacks it.
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        public Type m_Type0;

        public RequireComponent(Type requiredComponent) {
            m_Type0 = requiredComponent;
        }
    }
}

namespace UnityEngine.Analytics {

    public enum AnalyticsResult { Ok }

    // Stand-in for the analytics service: records each event (name and data) and logs it.
    public static class Analytics {
        public static readonly List<(string name, IDictionary<string, object> data)> sentEvents =
            new List<(string name, IDictionary<string, object> data)>();

        public static AnalyticsResult CustomEvent(string customEventName) {
            return CustomEvent(customEventName, null);
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData) {
            Dictionary<string, object> data = eventData == null ? new Dictionary<string, object>() : new Dictionary<string, object>(eventData);
            sentEvents.Add((customEventName, data));
            Debug.Log("Analytics: " + customEventName + (data.Count == 0 ? "" : " {" + string.Join(", ", data.Select(kv => kv.Key + ": " + kv.Value)) + "}"));
            // This stub always returns Ok and sends nothing; the real service can return other
            // results, such as when analytics is disabled or not initialized.
            return AnalyticsResult.Ok;
        }
    }
}
