// Stand-ins for the small UnityEngine types the scripts use: attributes, values, time, input,
// the log, the platform, saved preferences, JSON, assets and Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color black => new Color(0, 0, 0, 1);
        public static Color gray => new Color(0.5f, 0.5f, 0.5f, 1);
        public static bool operator ==(Color x, Color y) => x.Equals(y);
        public static bool operator !=(Color x, Color y) => !x.Equals(y);
        public override bool Equals(object o) => o is Color c && c.r == r && c.g == g && c.b == b && c.a == a;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
    }

    public static class Time
    {
        public static float deltaTime => PlayerLoop.DeltaTime;
    }

    public static class Input
    {
        internal static bool pending, down;
        /// <summary>A tap on the screen, seen by the next frame (the Player's bare "tap").</summary>
        public static void Tap() => pending = true;
        /// <summary>
        /// Unlike Unity's mouse input, only button 0 can read down, and only during the frame after
        /// a Tap.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
    }

    /// <summary>The player's log: standard error.</summary>
    public static class Debug
    {
        public static bool isDebugBuild => true;
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.Error.WriteLine("Exception: " + exception);
    }

    public enum RuntimePlatform { IPhonePlayer, Android }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// These values are fixed here, whatever machine runs the code; Debug.isDebugBuild is
        /// likewise always true.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isEditor => false;
        /// <summary>
        /// Settable here, unlike Unity, where it is read-only.
        /// </summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    /// <summary>Kept in memory; Save writes PlayerPrefs.json beside the program, read at the next start.</summary>
    public static class PlayerPrefs
    {
        static readonly string Path = System.IO.Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, object> _values;
        static Dictionary<string, object> Values => _values ??= File.Exists(Path)
            ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(Path)) : new Dictionary<string, object>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) ? Convert.ToInt32(v) : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = value;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? (string)v : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllText(Path, JsonConvert.SerializeObject(Values));
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Newtonsoft rules apply, so unlike Unity's JsonUtility, public properties are written and
        /// private [SerializeField] fields are not.
        /// </summary>
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public class Sprite : Object { }
    public class AudioClip : Object { }
    public class TextAsset : Object { public string text; }

    /// <summary>No sound device: playing does nothing.</summary>
    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) { }
    }

    public class AsyncOperation : YieldInstruction { public bool isDone => true; }
    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public static class Resources
    {
        static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        /// <summary>A TextAsset read from Resources/&lt;path&gt;.* beside the program.</summary>
        public static Object Load(string path)
        {
            // Only ever gives a TextAsset of the first matching file, or null; Unity can load any
            // asset type.
            var full = System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = System.IO.Path.GetDirectoryName(full);
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, System.IO.Path.GetFileName(full) + ".*").FirstOrDefault() : null;
            return file == null ? null : new TextAsset { name = System.IO.Path.GetFileNameWithoutExtension(file), text = File.ReadAllText(file) };
        }

        /// <summary>
        /// Finishes at once and looks only at prefabs given to RegisterPrefab, never at files,
        /// unlike Unity's background load.
        /// </summary>
        public static ResourceRequest LoadAsync<T>(string path) where T : Object =>
            new ResourceRequest { asset = Prefabs.TryGetValue(path, out var prefab) ? prefab.GetComponent<T>() : null };

        /// <summary>Registers a prefab built outside any scene (the Player builds them).</summary>
        public static void RegisterPrefab(string path, GameObject prefab) => Prefabs[path] = prefab;
    }
}
