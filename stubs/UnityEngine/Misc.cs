// Stand-in for the engine's static services (Debug, Application, Input, Time, Screen, LayerMask)
// and its plain components and assets.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void LogException(Exception exception) { Console.WriteLine("Exception: " + exception); }
    }

    public static class Application
    {
        static string _dataPath, _persistentDataPath;

        /// <summary>The Assets/ folder, found by walking up from the working directory.</summary>
        public static string dataPath
        {
            get
            {
                if (_dataPath == null)
                {
                    for (var dir = new DirectoryInfo(Directory.GetCurrentDirectory()); dir != null && _dataPath == null; dir = dir.Parent)
                        if (Directory.Exists(Path.Combine(dir.FullName, "Assets"))) _dataPath = Path.Combine(dir.FullName, "Assets");
                    _dataPath = _dataPath ?? Path.Combine(Directory.GetCurrentDirectory(), "Assets");
                }
                return _dataPath;
            }
        }

        public static string streamingAssetsPath { get { return dataPath + "/StreamingAssets"; } }

        public static int targetFrameRate = -1;

        public static string persistentDataPath
        {
            get { return _persistentDataPath ?? (persistentDataPath = Path.Combine(Path.GetTempPath(), "GamePersistentData")); }
            internal set
            {
                Directory.CreateDirectory(value);
                _persistentDataPath = value;
            }
        }
    }

    public static class Input
    {
        public static bool multiTouchEnabled = true;
    }

    public static class Time
    {
        public static float deltaTime;
        public static float time;
        public static int frameCount;
    }

    public static class Screen
    {
        /// <summary>
        /// The size is fixed at 1080 by 1920, unlike Unity, where Screen.width and height report
        /// the actual screen or window.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public static class LayerMask
    {
        static readonly Dictionary<string, int> _layers = new Dictionary<string, int> { { "Default", 0 }, { "UI", 5 } };

        public static int NameToLayer(string layerName)
        {
            // An unknown name gets a new number, 8 plus the entries so far, so the first one gets
            // 10. Unity instead returns -1 for a layer that is not defined.
            if (!_layers.TryGetValue(layerName, out int layer)) _layers[layerName] = layer = 8 + _layers.Count;
            return layer;
        }
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
    }

    public class Animator : Behaviour
    {
        public float speed = 1;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        /// <summary>Plain orthographic mapping: the camera's position is the viewport's centre.</summary>
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            // This ignores the camera's rotation and projection type, unlike Unity, which uses
            // both.
            Vector3 d = p - transform.position;
            float aspect = (float)Screen.width / Screen.height;
            return new Vector3(0.5f + d.x / (2 * orthographicSize * aspect), 0.5f + d.y / (2 * orthographicSize), d.z);
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        public bool isPlaying { get; private set; }

        /// <summary>
        /// isPlaying stays true until Stop, even for a clip that does not loop, unlike Unity, where
        /// it turns false when the clip ends.
        /// </summary>
        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
    }

    public class Texture2D : Object
    {
        public int width, height;
        internal byte[] data;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    /// <summary>Missing art is a blank sprite.</summary>
    public class Sprite : Object
    {
        public Texture2D texture;
        public Rect rect;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, name = texture == null ? "" : texture.name };
        }
    }

    public class AssetBundle : Object
    {
        internal byte[] data;

        /// <summary>A bundle over the file, or null when there is no file.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            if (path == null || !File.Exists(path)) return null;
            return new AssetBundle { name = Path.GetFileName(path), data = File.ReadAllBytes(path) };
        }
    }
}
