// Stands in for the engine's Application (platform, scenes, persistentDataPath, OpenURL, Quit), Time, Input,
// Screen, Debug, PlayerPrefs (a file in persistentDataPath) and Resources (files beside the program, registered prefabs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Application
    {
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static bool isPlaying => true;
        public static string loadedLevelName { get; internal set; } = "";
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BubbleGame");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static AsyncOperation LoadLevelAsync(string name)
        {
            var op = new AsyncOperation();
            Player.pendingLoad = name; Player.pendingOps.Add(op);
            return op;
        }
        public static void OpenURL(string url) => Player.Out.WriteLine("open url: " + url);
        public static void Quit() => Player.quitting = true;
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool mouseDown, mouseHeld, mouseUp;
        public static Vector3 mousePosition { get; internal set; }
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        internal static void EndFrame() { keysDown.Clear(); mouseDown = mouseUp = false; }
        internal static void Reset() { EndFrame(); mouseHeld = false; mousePosition = Vector3.zero; }
    }

    public static class Screen
    {
        public static int width { get; set; } = 768;
        public static int height { get; set; } = 1024;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogWarning(object message) => Console.Error.WriteLine("warning: " + message);
        public static void LogError(object message) { Player.errors.Add(message + ""); Console.Error.WriteLine("error: " + message); }
        public static void LogException(Exception e) => LogError(e);
        // Lines drawn for the editor's scene view: there is no such view here.
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> data;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Data => data ??= Read();

        static Dictionary<string, string> Read()
        {
            try { if (File.Exists(FilePath)) return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)); }
            catch (Exception e) { Debug.LogWarning("PlayerPrefs: unreadable file " + FilePath + ": " + e.Message); }
            return new Dictionary<string, string>();
        }
        internal static void Reload() { data = null; }

        // Values are kept with a type letter: i (int), s (string).
        static string Get(string key, char type) => Data.TryGetValue(key, out string v) && v.Length > 0 && v[0] == type ? v.Substring(1) : null;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void DeleteAll() => Data.Clear();
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => int.TryParse(Get(key, 'i'), out int v) ? v : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => Get(key, 's') ?? defaultValue;
        public static void SetInt(string key, int value) => Data[key] = "i" + value.ToString(Values.Inv);
        public static void SetString(string key, string value) => Data[key] = "s" + value;
        public static void Save()
        {
            string tmp = FilePath + ".tmp";
            File.WriteAllText(tmp, JsonSerializer.Serialize(Data, new JsonSerializerOptions { WriteIndented = true }));
            File.Move(tmp, FilePath, true);
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            if (!cache.TryGetValue(path, out Object o) || Object.Dead(o))
            {
                o = Player.resources.TryGetValue(path, out Func<Object> make) ? make() : LoadFile(path);
                if (o != null) cache[path] = o;
            }
            return o != null && type.IsInstanceOfType(o) ? o : null;
        }
        static Object LoadFile(string path)
        {
            string baseName = Path.Combine(AppContext.BaseDirectory, "Resources", path.Replace('/', Path.DirectorySeparatorChar));
            foreach (string ext in new[] { ".xml", ".txt", ".bytes" })
                if (File.Exists(baseName + ext)) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(baseName + ext));
            return null;
        }
    }
}
