// Stand-in for the Unity engine (see Core.cs): the runtime services the scripts call. The device,
// the phone app's Java side and the scene loader are plain stand-ins; PlayerPrefs keeps its values
// in one file beside the program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine(message);
        }
    }

    public static class PlayerPrefs
    {
        static readonly string file = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(file)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file))
                        : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            return Values.TryGetValue(key, out string value) ? value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            return Values.TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : defaultValue;
        }

        /// <summary>
        /// Every change is written to the file at once, whereas Unity writes PlayerPrefs to disk on
        /// quit or on PlayerPrefs.Save.
        /// </summary>
        public static void SetString(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void SetInt(string key, int value)
        {
            SetString(key, value.ToString());
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
            Save();
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        static void Save()
        {
            File.WriteAllText(file, JsonSerializer.Serialize(values));
        }
    }

    public enum RuntimePlatform
    {
        LinuxPlayer,
        Android,
        IPhonePlayer
    }

    /// <summary>The device's stand-in: the host sets platform and Screen.</summary>
    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        /// <summary>Ends the player loop.</summary>
        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    public enum KeyCode
    {
        None,
        Keypad1,
        Keypad2,
        Keypad3,
        Keypad4,
        Keypad5
    }

    public static class Input
    {
        static HashSet<KeyCode> next = new HashSet<KeyCode>();
        static HashSet<KeyCode> down = new HashSet<KeyCode>();

        /// <summary>The host's key press: GetKeyDown sees it during the next frame.</summary>
        public static void Press(KeyCode key)
        {
            next.Add(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return down.Contains(key);
        }

        internal static void NextFrame()
        {
            down = next;
            next = new HashSet<KeyCode>();
        }
    }

    /// <summary>Each frame advances game time by one fixed step.</summary>
    public static class Time
    {
        public static float deltaTime = 0.02f;
        public static float time;
        public static int frameCount;
    }

    public static class Mathf
    {
        public static float Clamp01(float value)
        {
            return Math.Clamp(value, 0f, 1f);
        }

        public static float Ceil(float value)
        {
            return MathF.Ceiling(value);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color red { get { return new Color(1f, 0f, 0f); } }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x, y, z;
    }

    public struct Quaternion
    {
        public float x, y, z, w;
    }

    public class Renderer : Component
    {
        public Material material = new Material();
    }

    public class Material
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public void SetTextureOffset(string name, Vector2 value)
        {
            offsets[name] = value;
        }

        public Vector2 GetTextureOffset(string name)
        {
            return offsets.TryGetValue(name, out Vector2 value) ? value : new Vector2();
        }
    }

    public static class AudioListener
    {
        public static float volume = 1f;
    }

    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
        }
    }

    /// <summary>A scene load: no scenes exist, so it only advances over frames, 0.3 a frame up to
    /// 0.9, and is done the frame after.</summary>
    public class AsyncOperation
    {
        readonly int startFrame = Time.frameCount;

        public virtual float progress { get { return Math.Min(0.9f, 0.3f * (Time.frameCount - startFrame)); } }
        public virtual bool isDone { get { return Time.frameCount - startFrame > 3; } }
    }

    /// <summary>The phone app's Java side: each Call is logged with its class, method and arguments.</summary>
    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            // The constructor arguments are ignored; Unity passes them to the Java constructor.
            this.className = className;
        }

        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject
        {
            // Gives a new object named after the class and field instead of reading a static Java
            // field as Unity does.
            return (T)new AndroidJavaObject(className + "." + fieldName);
        }

        public void Call(string methodName, params object[] args)
        {
            Debug.Log("AndroidJavaObject " + className + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        /// <summary>
        /// Empty here; Unity releases the Java reference.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            // The build index is ignored and nothing is loaded; Unity loads that scene.
            return new AsyncOperation();
        }
    }
}
