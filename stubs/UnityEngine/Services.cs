// Stand-in for the rest of Unity's engine API that the game calls: time, input, PlayerPrefs,
// Resources, scene loading, rendering and audio components, logging, WWW and Social.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>Frames are 1/60 s, scaled.</summary>
        public static float deltaTime => timeScale / 60f;
    }

    public enum KeyCode
    {
        Escape
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 deltaPosition;
    }

    public static class Input
    {
        /// <summary>True in the frame after the host pressed the key.</summary>
        public static bool GetKeyDown(KeyCode key) => Engine.keys.Contains(key);
        /// <summary>
        /// The index is ignored and the host's single touch is returned, unlike Unity, which
        /// returns the touch at that index.
        /// </summary>
        public static Touch GetTouch(int index) => Engine.touch;
    }

    /// <summary>Kept in a plain file, UNITY_PLAYERPREFS or PlayerPrefs.txt in the working folder; every change is written.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values = new Dictionary<string, string>();
        static string FilePath => Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt";

        internal static void Load() => values = File.Exists(FilePath)
            ? File.ReadAllLines(FilePath).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
            : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) =>
            values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;

        public static void SetInt(string key, int value) => SetString(key, value.ToString());
        public static string GetString(string key) => values.TryGetValue(key, out string v) ? v : "";

        public static void SetString(string key, string value)
        {
            values[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllLines(FilePath, values.Select(p => p.Key + "\t" + p.Value));
    }

    public static class Resources
    {
        /// <summary>The host's prefab of that name.</summary>
        public static T Load<T>(string path) where T : Object => Engine.Template(path) as T;
    }

    public class AsyncOperation
    {
        public bool isDone, allowSceneActivation;
    }

    public class WaitForSeconds
    {
        public readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class RenderSettings
    {
        public static bool fog;
    }

    public class Camera : Component
    {
        public float nearClipPlane = 0.3f;
        internal override string Describe() => $"[near {nearClipPlane}]";
    }

    public class Rigidbody : Component
    {
        public bool isKinematic;
        public Vector3 velocity;
        internal override string Describe() => isKinematic ? "[kinematic]" : null;
    }

    public class AudioClip : Object
    {
    }

    public class Sprite : Object
    {
    }

    public class MeshRenderer : Component
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop, playOnAwake;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// No sound is played and isPlaying stays true until Stop, unlike Unity, where it turns
        /// false when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        internal override string Describe() => isPlaying ? $"[playing {clip?.name}]" : null;
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
            Engine.log.Add(message?.ToString());
        }
    }

    public static class Application
    {
        /// <summary>The bundle identifier, from the host's player settings.</summary>
        public static string identifier;

        public static void Quit()
        {
            Engine.Broadcast("OnApplicationQuit");
            Engine.quit = true;
        }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// The machine name is returned here, not a device identifier as in Unity.
        /// </summary>
        public static string deviceUniqueIdentifier => Environment.MachineName;
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
    }

    /// <summary>A real form POST, made at once (HTTP_PROXY is honoured); text stays empty on failure.</summary>
    public class WWW : AsyncOperation
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        public readonly string text = "";

        public WWW(string url, WWWForm form)
        {
            try
            {
                text = http.PostAsync(url, new FormUrlEncodedContent(form.fields)).Result.Content.ReadAsStringAsync().Result;
            }
            catch (AggregateException)
            {
            }
            isDone = true;
        }
    }

    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
    }

    /// <summary>The active social platform's local user, set when a platform is activated.</summary>
    public static class Social
    {
        public static ILocalUser localUser { get; internal set; }
    }

    public struct LayerMask
    {
    }

    public class SpaceAttribute : Attribute
    {
    }

    public class HideInInspector : Attribute
    {
    }

    public class ExecuteInEditMode : Attribute
    {
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    /// <summary>A load asked for in a frame happens at that frame's end.</summary>
    public static class SceneManager
    {
        public static Events.UnityAction<Scene, Scene> activeSceneChanged;

        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            Engine.pendingScene = sceneName;
            return Engine.pendingLoad = new AsyncOperation();
        }

        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
    }
}
