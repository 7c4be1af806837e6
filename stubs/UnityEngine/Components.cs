// Stand-in for the Unity engine (not Unity itself): the components, statics and attributes that the
// game's scripts use. Nothing is drawn or played: animators, sounds and particles only record what
// they were told. See README.md.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float orthographicSize = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.objects)
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && go.tag == "MainCamera" && go.activeInHierarchy) return camera;
                }
                return null;
            }
        }
    }

    public class Animator : Component
    {
        public Dictionary<string, object> parameters = new Dictionary<string, object>();
        public string playedState;

        public void SetTrigger(string name) { parameters[name] = true; }
        public void SetBool(string name, bool value) { parameters[name] = value; }
        public void SetInteger(string name, int value) { parameters[name] = value; }
        public void Play(string stateName) { playedState = stateName; }
    }

    public class AudioSource : Component
    {
        public float volume = 1f;
        public int plays;
        public void Play() { plays++; }
    }

    public class ParticleSystem : Component
    {
        public int plays;
        public void Play() { plays++; }
    }

    public class Sprite : Object { }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1, 1);
    }

    public static class Screen
    {
        public static int sleepTimeout;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        /// <summary>
        /// Each frame's deltaTime is the fixed frameStep scaled by timeScale, whereas Unity
        /// measures the real time since the last frame.
        /// </summary>
        public static float deltaTime { get { return Engine.frameStep * timeScale; } }
    }

    public static class Input
    {
        internal static bool tapped;
        /// <summary>
        /// Only button 0 can report a press, and only from the host's tap command; Unity reads the
        /// real mouse or touch input.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && tapped; }
    }

    public class WaitForSeconds
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // A real HTTP GET through HttpClient, with the proxy that http_proxy names. It finishes before
    // the constructor returns, so a coroutine that yields it resumes on the next frame.
    public class WWW
    {
        public string text = "";
        public string error = "";

        public WWW(string url)
        {
            string proxy = Environment.GetEnvironmentVariable("http_proxy");
            HttpClientHandler handler = new HttpClientHandler { UseProxy = proxy != null, Proxy = proxy == null ? null : new WebProxy(proxy) };
            using (HttpClient client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) })
            {
                try { text = client.GetStringAsync(url).GetAwaiter().GetResult(); }
                catch (Exception e) { error = e.Message; }
            }
        }

        public static string EscapeURL(string s) { return WebUtility.UrlEncode(s); }
    }

    // Kept in a file: the path that the PLAYERPREFS setting names, or PlayerPrefs.txt beside the program.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string file;

        public static void Load(string path)
        {
            file = path;
            values = new Dictionary<string, object>();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] parts = line.Split('\t', 3);
                if (parts.Length == 3) values[parts[0]] = parts[1] == "i" ? int.Parse(parts[2]) : parts[2];
            }
        }

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null) Load(Environment.GetEnvironmentVariable("PLAYERPREFS") ?? Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.txt"));
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value); }

        static void Set(string key, object value)
        {
            Values[key] = value;
            // Every Set rewrites the whole file at once, whereas Unity keeps changes in memory
            // until PlayerPrefs.Save or quitting.
            File.WriteAllLines(file, values.Select(e => e.Key + (e.Value is int ? "\ti\t" : "\ts\t") + e.Value));
        }
    }

    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class HideInInspector : Attribute { }
    public class CreateAssetMenuAttribute : Attribute { public string fileName, menuName; public int order; }
}
