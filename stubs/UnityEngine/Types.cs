// A plain stand-in for the Unity engine: values, time, input, saved preferences and plain state.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public struct Vector2 {
        public float x, y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => default;
        public float magnitude => MathF.Sqrt(x * x + y * y);
        public Vector2 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : zero;

        public static float Dot(Vector2 a, Vector2 b) => a.x * b.x + a.y * b.y;

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y);
    }

    public struct Vector3 {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0f) {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public Vector3 normalized => ((Vector2)this).normalized;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;

        /// <summary>
        /// Prints only x and y, where Unity's Vector3 prints z as well.
        /// </summary>
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:0.00}, {1:0.00})", x, y);
    }

    /// <summary>
    /// A rotation about the z axis, all a 2D game turns by.
    /// </summary>
    public struct Quaternion {
        public Vector3 eulerAngles;

        public static Quaternion identity => default;

        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, (z + 360f) % 360f) };
    }

    public struct Color {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.00}, {1:0.00}, {2:0.00}, {3:0.00})", r, g, b, a);
    }

    public static class Mathf {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    /// <summary>
    /// Seeded, so a run repeats.
    /// </summary>
    public static class Random {
        static System.Random random = new System.Random(0);

        public static float value => (float)random.NextDouble();

        public static void InitState(int seed) {
            random = new System.Random(seed);
        }

        /// <summary>
        /// NextDouble stays below 1, so maxInclusive is never returned, unlike Unity's float Range.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + value * (maxInclusive - minInclusive);

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    /// <summary>
    /// Every frame is one fixed step of 0.02 s.
    /// </summary>
    public static class Time {
        public static float time { get; internal set; }
        public static float fixedDeltaTime => 0.02f;
        /// <summary>
        /// There is no time scale here, so the unscaled values always equal the scaled ones.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
        public static float unscaledTime => time;
        public static float unscaledDeltaTime => deltaTime;
    }

    public enum KeyCode { B, Space, Escape, UpArrow, DownArrow, RightArrow, LeftArrow }

    public static class Input {
        /// <summary>
        /// The keys the host holds this frame.
        /// </summary>
        public static readonly HashSet<KeyCode> heldKeys = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => heldKeys.Contains(key);
    }

    /// <summary>
    /// Kept in a file in the working folder, so the values survive a restart.
    /// </summary>
    public static class PlayerPrefs {
        const string path = "PlayerPrefs.txt";
        static Dictionary<string, string> values;

        static Dictionary<string, string> Values => values ??= File.Exists(path) ? File.ReadAllLines(path).Select(line => line.Split('=')).ToDictionary(pair => pair[0], pair => pair[1]) : new Dictionary<string, string>();

        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string value) ? int.Parse(value) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) => Values.TryGetValue(key, out string value) ? float.Parse(value, CultureInfo.InvariantCulture) : defaultValue;

        public static void SetInt(string key, int value) => Set(key, value.ToString());

        public static void SetFloat(string key, float value) => Set(key, value.ToString(CultureInfo.InvariantCulture));

        public static void DeleteAll() {
            Values.Clear();
            Save();
        }

        static void Set(string key, string value) {
            Values[key] = value;
            // Every set rewrites the whole file at once, where Unity writes on quit or on Save.
            Save();
        }

        static void Save() => File.WriteAllLines(path, Values.Select(pair => pair.Key + "=" + pair.Value));
    }

    public static class Application {
        public static int targetFrameRate = -1;

        public static event Action quitting;

        /// <summary>
        /// Only raises quitting and closes nothing, where Unity also closes the player.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public static class Debug {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public class SerializeField : Attribute {
    }

    public class HeaderAttribute : Attribute {
        public HeaderAttribute(string header) {
        }
    }

    public class Animator : Behaviour {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public bool GetBool(string name) => bools.GetValueOrDefault(name);

        public void SetBool(string name, bool value) {
            bools[name] = value;
        }
    }

    public class Animation : Behaviour {
        public bool isPlaying { get; private set; }

        /// <summary>
        /// Always returns true and plays no clip, where Unity returns false when there is no clip
        /// to play.
        /// </summary>
        public bool Play() => isPlaying = true;
    }

    public class ParticleSystem : Component {
        public bool isPlaying { get; private set; }

        public void Play() {
            isPlaying = true;
        }

        public void Stop() {
            isPlaying = false;
        }
    }

    public class AudioSource : Behaviour {
        public float volume = 1f;
    }

    public class SpriteRenderer : Behaviour {
        public Sprite sprite;
    }

    /// <summary>
    /// Blank placeholder art with one square physics shape of the given size.
    /// </summary>
    public class Sprite : Object {
        public float size = 1f;

        public int GetPhysicsShapeCount() => 1;

        public int GetPhysicsShape(int shapeIdx, List<Vector2> physicsShape) {
            float h = size / 2f;
            physicsShape.AddRange(new[] { new Vector2(-h, -h), new Vector2(h, -h), new Vector2(h, h), new Vector2(-h, h) });
            return 4;
        }
    }
}
