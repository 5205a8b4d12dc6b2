// Stand-in for the Unity engine: a plain replacement, not Unity itself, that lets the game's
// scripts run outside the editor. This file holds time, input, the screen, scenes and resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1;

        public static float deltaTime { get; internal set; }

        public static float time { get; internal set; }
    }

    /// <summary>
    /// The host sets the input; a key press or a button press or release lasts one frame.
    /// </summary>
    public static class Input
    {
        public static Vector3 mousePosition;
        static readonly HashSet<string> keysDown = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly bool[] held = new bool[3], down = new bool[3], up = new bool[3];

        public static bool GetKeyDown(string name) => keysDown.Contains(name);

        public static bool GetMouseButton(int button) => held[button];

        public static bool GetMouseButtonDown(int button) => down[button];

        public static bool GetMouseButtonUp(int button) => up[button];

        public static float GetAxis(string axisName) => axes.GetValueOrDefault(axisName);

        public static void PressKey(string name) => keysDown.Add(name);

        public static void SetMouseButton(int button, bool pressed)
        {
            if (held[button] != pressed)
            {
                (pressed ? down : up)[button] = true;
            }
            held[button] = pressed;
        }

        public static void SetAxis(string axisName, float value) => axes[axisName] = value;

        internal static void EndFrame()
        {
            keysDown.Clear();
            Array.Clear(down);
            Array.Clear(up);
        }

        internal static void Reset()
        {
            EndFrame();
            Array.Clear(held);
            axes.Clear();
            mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        }
    }

    public static class Screen
    {
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Application
    {
        public static event Action quitting;

        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void Log(object message, Object context) => Log(message);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public static class Resources
    {
        /// <summary>
        /// Every file in Resources/path beside the program, named after the file.
        /// </summary>
        public static T[] LoadAll<T>(string path) where T : Object, new()
        {
            return Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Resources", path)).Order()
                .Select(f => new T { name = Path.GetFileNameWithoutExtension(f) }).ToArray();
        }
    }

    public class Camera : Behaviour
    {
        static readonly float tan = (float)Math.Tan(30 * Mathf.Deg2Rad), aspect = (float)Screen.width / Screen.height;

        public static Camera main => Engine.Active(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera");

        /// <summary>
        /// A perspective camera with a vertical field of view of 60 degrees.
        /// </summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            var direction = new Vector3((pos.x / Screen.width * 2 - 1) * tan * aspect, (pos.y / Screen.height * 2 - 1) * tan, 1);
            return new Ray(transform.position, transform.rotation * direction);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            return new Vector3((p.x / p.z / tan / aspect + 1) / 2 * Screen.width, (p.y / p.z / tan + 1) / 2 * Screen.height, p.z);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() => GameObject.all.Where(o => o.transform.parent == null && !o.kept).ToArray();
    }

    /// <summary>
    /// The host registers a builder for each scene name; a scene loads at the end of the frame.
    /// </summary>
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        internal static string active, pending;

        public static void Register(string sceneName, Action build) => builders[sceneName] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                throw new ArgumentException("no scene named " + sceneName);
            }
            pending = sceneName;
        }
    }
}
