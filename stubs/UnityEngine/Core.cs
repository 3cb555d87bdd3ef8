// Stand-in for Unity's static services: Time, Screen, Application, Input, Debug, PlayerPrefs, SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine
{
    public static class Time
    {
        internal const float Frame = 1f / 60;
        public static float timeScale { get; set; } = 1;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Frames always last 1/60 s here, so deltaTime is that times timeScale; Unity's follows
        /// each frame's real length.
        /// </summary>
        public static float deltaTime => Engine.inFixed ? fixedDeltaTime : Frame * timeScale;
        public static float unscaledDeltaTime => Frame;
        public static float time => (float)(Engine.inFixed ? Engine.fixedTime : Engine.time);
        public static float realtimeSinceStartup => (float)Engine.unscaledTime;
        public static int frameCount => Engine.frame;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 720 by 1280; Unity reports the real screen size.
        /// </summary>
        public static int width => 720;
        public static int height => 1280;
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string persistentDataPath => EngineHost.SaveFolder;
        public static void Quit() { Debug.Log("Application.Quit"); EngineHost.QuitRequested = true; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        /// <summary>
        /// Always false: no mouse state is kept, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => false;
    }

    public static class Debug
    {
        static void Write(string kind, object message) => Console.Error.WriteLine("[" + kind + "] " + (message ?? "Null"));
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        /// <summary>Logs with the stack and keeps it in EngineHost.Errors.</summary>
        public static void LogException(Exception e)
        {
            Write("Error", e);
            EngineHost.Errors.Add(e.ToString());
            if (EngineHost.Errors.Count > 20) EngineHost.Errors.RemoveAt(0);
        }
    }

    /// <summary>Kept in memory and written through to playerprefs.json in the save folder.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> data;
        static string FilePath => Path.Combine(EngineHost.SaveFolder, "playerprefs.json");

        static Dictionary<string, object> Data
        {
            get
            {
                if (data != null) return data;
                data = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in JObject.Parse(File.ReadAllText(FilePath)).Properties())
                        data[p.Name] = p.Value.Type == JTokenType.Integer ? (int)p.Value
                            : p.Value.Type == JTokenType.Float ? (float)p.Value : (object)(string)p.Value;
                return data;
            }
        }
        internal static void Drop() => data = null;
        /// <summary>
        /// Each set rewrites the file at once; Unity keeps changes in memory until Save or quit.
        /// </summary>
        static void Set(string key, object value) { Data[key] = value; Save(); }

        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Data.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Data.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Data.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Data.ContainsKey(key);
        public static void DeleteKey(string key) { if (Data.Remove(key)) Save(); }
        public static void DeleteAll() { Data.Clear(); Save(); }
        public static void Save()
        {
            Directory.CreateDirectory(EngineHost.SaveFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Data, Formatting.Indented));
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame: destroys the scene's objects and runs the host's builder again.</summary>
        public static void LoadScene(int sceneBuildIndex) => Engine.loadScene = true;
        /// <summary>
        /// Both overloads ignore the scene asked for and rebuild through the host's builder, unlike
        /// Unity, which loads that scene.
        /// </summary>
        public static void LoadScene(string sceneName) => Engine.loadScene = true;
    }
}
