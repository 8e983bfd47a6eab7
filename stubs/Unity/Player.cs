// Unity engine stand-in: the player loop that the host drives (frames, the clock, native messages), with
// Transform, Time, Input, Debug, PlayerPrefs, Application and Random.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Runs frames as the Unity player does: native messages, then Update, then coroutines.</summary>
    public static class Player
    {
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly Queue<(string target, string method, string arg)> Messages = new Queue<(string, string, string)>();
        public static float FrameTime = 0.1f;

        /// <summary>What UnitySendMessage does: the message reaches the object by name on the next frame.</summary>
        public static void SendMessageNextFrame(string target, string method, string arg) => Messages.Enqueue((target, method, arg));

        public static void Frame()
        {
            // The clock moves by a fixed FrameTime each frame, not with wall time as Unity's
            // realtimeSinceStartup does.
            Time.realtimeSinceStartup += FrameTime;
            for (var count = Messages.Count; count > 0; count--)
            {
                var (target, method, arg) = Messages.Dequeue();
                var go = GameObject.Find(target);
                if (go) go.SendMessage(method, arg);
                else Debug.LogError($"UnitySendMessage: no GameObject named {target}");
            }
            // Only Update runs, for objects whose own flag is active; Unity also calls Start,
            // FixedUpdate and LateUpdate, and it skips objects under an inactive parent.
            foreach (var behaviour in GameObject.All.ToList().Where(go => go.activeSelf).SelectMany(go => go.Behaviours.ToList()))
                if (behaviour && behaviour.enabled) behaviour.Invoke("Update");
            foreach (var coroutine in Coroutines.ToList())
                if (!coroutine.Step()) Coroutines.Remove(coroutine);
        }

        public static void RunFor(float seconds)
        {
            for (var end = Time.realtimeSinceStartup + seconds - FrameTime / 2; Time.realtimeSinceStartup < end;) Frame();
        }

        /// <summary>Unloads the scene: every object not marked DontDestroyOnLoad is destroyed.</summary>
        public static void UnloadScene()
        {
            foreach (var go in GameObject.All.Where(go => !go.Persistent).ToList()) Object.Destroy(go);
            Messages.Clear();
        }
    }

    public static class Time
    {
        public static float realtimeSinceStartup { get; internal set; }
    }

    public static class Input
    {
        /// <summary>Touches on the screen; the host or a test sets them.</summary>
        public static int touchCount { get; set; }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> Children = new List<Transform>();
        /// <summary>
        /// Position is a plain stored value that parents never affect and SetParent leaves alone;
        /// Unity's position is the world position, derived through the hierarchy.
        /// </summary>
        public Vector3 position { get; set; }
        public Transform parent { get; private set; }

        /// <summary>The descendant at the path of child names ("a/b").</summary>
        public Transform Find(string path) =>
            path.Split('/').Aggregate(this, (found, name) => found?.Children.FirstOrDefault(c => c.gameObject.name == name));

        public void SetParent(Transform value)
        {
            parent?.Children.Remove(this);
            parent = value;
            value?.Children.Add(this);
        }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up => new Vector3(0, 1, 0);
        public float sqrMagnitude => x * x + y * y + z * z;
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public enum LogType { Error, Warning, Log }

    public static class Debug
    {
        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, string.Format(format, args));

        private static void Write(LogType type, object message)
        {
            var text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : $"{type}: {text}");
            Application.RaiseLog(text, type);
        }
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static string productName { get; set; } = "Game";
        /// <summary>
        /// Handlers get an empty stack trace; Unity supplies the caller's stack trace.
        /// </summary>
        internal static void RaiseLog(string text, LogType type) => logMessageReceived?.Invoke(text, string.Empty, type);
    }

    /// <summary>Kept for the process only: the stand-in has no disk of a device to save to.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> Ints = new Dictionary<string, int>();
        public static int GetInt(string key, int defaultValue = 0) => Ints.TryGetValue(key, out var value) ? value : defaultValue;
        public static void SetInt(string key, int value) => Ints[key] = value;
        public static void DeleteAll() => Ints.Clear();
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();
        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
        /// <summary>
        /// The result excludes max; Unity's float Range includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
    }
}
