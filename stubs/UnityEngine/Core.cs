// Stand-in for the Unity engine (UnityEngine): logging, application state, PlayerPrefs, screen,
// time-free value types and the small static helpers the scripts call. Not Unity.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception ex) { Console.WriteLine("Exception: " + ex); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        // Setting: APP_OFFLINE=1 makes the device offline.
        public static NetworkReachability internetReachability
        {
            get { return Environment.GetEnvironmentVariable("APP_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        /// <summary>
        /// Quit does nothing in this stub; Unity's closes the player.
        /// </summary>
        public static void Quit() { }
    }

    public static class TouchScreenKeyboard { public static bool hideInput; }

    public static class Caching { public static bool CleanCache() { return true; } }

    /// <summary>Kept in the file named by the setting APP_PLAYERPREFS (default PlayerPrefs.txt), one key=value a line.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string FilePath { get { return Environment.GetEnvironmentVariable("APP_PLAYERPREFS") ?? "PlayerPrefs.txt"; } }
        static string loadedFrom;

        static Dictionary<string, string> Data
        {
            get
            {
                if (data == null || loadedFrom != FilePath)
                {
                    loadedFrom = FilePath;
                    data = File.Exists(loadedFrom)
                        ? File.ReadAllLines(loadedFrom).Where(l => l.Contains('=')).ToDictionary(l => Uri.UnescapeDataString(l.Substring(0, l.IndexOf('='))), l => Uri.UnescapeDataString(l.Substring(l.IndexOf('=') + 1)))
                        : new Dictionary<string, string>();
                }
                return data;
            }
        }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Data.TryGetValue(key, out var v) ? v : defaultValue; }
        /// <summary>
        /// Every SetString and DeleteAll writes the whole file at once, unlike Unity, which writes
        /// to disk only on Save or when the app quits.
        /// </summary>
        public static void SetString(string key, string value) { Data[key] = value ?? ""; Save(); }
        public static bool HasKey(string key) { return Data.ContainsKey(key); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            File.WriteAllLines(FilePath, Data.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
        }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable sizes here; Unity's are read-only and give the real display.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class Mathf
    {
        public static float Abs(float f) { return Math.Abs(f); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
    }

    /// <summary>Immediate-mode GUI: a button prints its label when it first shows it.</summary>
    public static class GUI
    {
        static readonly HashSet<string> shown = new HashSet<string>();
        public static IEnumerable<string> Labels { get { return shown; } }
        public static bool Button(Rect position, string text)
        {
            if (shown.Add(text)) Debug.Log("[GUI.Button] " + text);
            // Never reports a click in this stub, unlike Unity, whose Button returns true on the
            // frame it is clicked.
            return false;
        }
    }

    /// <summary>The app's resources (src/Resources, copied beside the built app).</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            // Only .png files are found here, loaded as textures; Unity's Load finds any asset by
            // its path.
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            if (!File.Exists(file)) return null;
            var tex = new Texture2D(2, 2);
            tex.LoadImage(File.ReadAllBytes(file));
            tex.name = path;
            if (typeof(T) == typeof(Sprite)) return (T)(Object)Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
            return tex as T;
        }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) { return bools.TryGetValue(name, out var v) && v; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public GameObject[] GetRootGameObjects() { return GameObject.all.Where(g => g.transform.parent == null).ToArray(); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene(); }
    }
}
