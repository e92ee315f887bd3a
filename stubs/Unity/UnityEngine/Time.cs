// Stand-in for the engine's Time, Random, Debug, PlayerPrefs, Application, Screen and
// RenderSettings: static state in memory that the host reads and sets.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        internal static void Advance(float dt) { deltaTime = dt; time += dt; }
        internal static void Reset() { deltaTime = 0; time = 0; }
    }

    public class Random
    {
        // Seeded differently at each launch, as the engine does.
        static int _seed = Environment.TickCount;
        static System.Random rng = new System.Random(_seed);
        public static int seed { get { return _seed; } set { _seed = value; rng = new System.Random(value); } }
        // The top is left out.
        public static int Range(int min, int max) { return max <= min ? min : rng.Next(min, max); }
        // Both ends are in.
        public static float Range(float min, float max) { return min + (float)(rng.NextDouble() * (max - min)); }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class PlayerPrefs
    {
        /// <summary>
        /// Kept only in memory for this run, and only ints; Unity saves PlayerPrefs for the next
        /// launch.
        /// </summary>
        static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue) { return ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static bool HasKey(string key) { return ints.ContainsKey(key); }
        public static void DeleteAll() { ints.Clear(); }
    }

    public static class Application
    {
        // What the scripts asked for, in order: no scene is loaded.
        public static readonly List<string> levelsAsked = new List<string>();
        public static string loadedLevelName { get; private set; }
        public static bool quitAsked { get; private set; }
        public static string urlOpened { get; private set; }
        public static void LoadLevel(string name) { levelsAsked.Add(name); loadedLevelName = name; }
        public static void Quit() { quitAsked = true; }
        public static void OpenURL(string url) { urlOpened = url; }
        internal static void Reset() { levelsAsked.Clear(); loadedLevelName = null; quitAsked = false; urlOpened = null; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, assignable values; in Unity these are read-only and report the real window.
        /// </summary>
        public static int width = 1920, height = 1080;
        public static bool lockCursor, showCursor = true;
    }

    public static class RenderSettings
    {
        public static float fogEndDistance = 300;
    }

    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };
        public static int NameToLayer(string layerName)
        {
            // An unknown name is added with a new index; Unity returns -1 instead.
            if (!names.Contains(layerName)) names.Add(layerName);
            return names.IndexOf(layerName);
        }
    }
}
