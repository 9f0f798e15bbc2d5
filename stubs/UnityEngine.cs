// Stand-in for the Unity engine (namespace UnityEngine): only the types and members that src/ and
// example/ use, doing what Unity does as far as the scripts rely on it. StandIn.Host runs it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        // A destroyed object compares equal to null, as in Unity.
        public static bool operator ==(Object a, Object b) { return Alive(a) ? (object)a == (object)b : !Alive(b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return Alive(o); }
        static bool Alive(Object o) { return (object)o != null && !o.destroyed; }
        public override bool Equals(object o) { return base.Equals(o); }
        public override int GetHashCode() { return base.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>
        /// Destroying a component removes its whole GameObject here, and at once through
        /// Host.Destroy; Unity removes only that component and waits until the end of the frame.
        /// </summary>
        public static void Destroy(Object o) { Host.Destroy((o as Component)?.gameObject ?? (GameObject)o); }

        public static T FindObjectOfType<T>() where T : Object
        {
            foreach (T found in Host.All<T>(false))
                return found;
            return null;
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object { return Host.Clone(original, parent); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true;
        internal bool inScene = true;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Host.roots.Add(this);
        }

        public Transform transform { get; private set; }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent == null ? inScene : transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            Host.Sync(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            Host.Sync(this);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T found)
                    return found;
            return default(T);
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] found = GetComponentsInChildren<T>(includeInactive);
            return found.Length > 0 ? found[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            List<T> found = new List<T>();
            Host.Collect(this, includeInactive, found);
            return found.ToArray();
        }

        public static GameObject Find(string name)
        {
            foreach (Transform t in Host.All<Transform>(false))
                if (t.name == name)
                    return t.gameObject;
            return null;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
    }

    public sealed class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Only parent positions are added here: parent localScale and rotation play no part,
        /// unlike Unity, where the world position passes through every parent's scale and rotation.
        /// </summary>
        public Vector3 position
        {
            get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
            set { localPosition = parentTransform == null ? value : value + parentTransform.position * -1; }
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value, true); }
        }

        internal void SetParent(Transform newParent, bool keepWorldPosition)
        {
            Vector3 world = position;
            if (parentTransform == null)
                Host.roots.Remove(gameObject);
            else
                parentTransform.children.Remove(this);
            parentTransform = newParent;
            if (newParent == null)
                Host.roots.Add(gameObject);
            else
                newParent.children.Add(this);
            if (keepWorldPosition)
                position = world;
            Host.Sync(gameObject);
        }
    }

    public class Behaviour : Component
    {
        /// <summary>
        /// A plain field here: setting it calls no OnEnable or OnDisable, which Unity calls when
        /// enabled changes.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, live;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(routine);
            routines.Add(coroutine);
            if (!coroutine.Step())
                routines.Remove(coroutine);
            return coroutine;
        }

        public void StopCoroutine(Coroutine coroutine) { routines.Remove(coroutine); }
    }

    public sealed class Coroutine
    {
        readonly IEnumerator routine;
        int frame;
        float until;

        internal Coroutine(IEnumerator routine) { this.routine = routine; }

        // `yield return null` or `0` waits a frame; WaitForSeconds waits scaled time.
        internal bool Ready { get { return frame < Time.frameCount && Time.time >= until; } }

        internal bool Step()
        {
            frame = Time.frameCount;
            if (!routine.MoveNext())
                return false;
            // Any yielded value other than WaitForSeconds waits just one frame here; in Unity,
            // yielding a Coroutine waits until that coroutine ends.
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            until = wait == null ? float.MinValue : Time.time + wait.seconds;
            return true;
        }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime;
        public static float unscaledDeltaTime;
        public static float time;
        public static float realtimeSinceStartup;
        internal static int frameCount;
    }

    /// <summary>
    /// Kept in a file under the user's home, as Unity keeps them (PLAYERPREFS_FILE names another);
    /// loaded on first use and saved on quit.
    /// </summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;

        static string FilePath
        {
            get
            {
                return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE")
                    ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".config", "unity3d", "prefs");
            }
        }

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null)
                    return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    foreach (string line in File.ReadAllLines(FilePath))
                    {
                        string[] f = line.Split('\t');
                        string value = Uri.UnescapeDataString(f[2]);
                        prefs[f[1]] = f[0] == "i" ? int.Parse(value, CultureInfo.InvariantCulture)
                            : f[0] == "f" ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
                    }
                }
                return prefs;
            }
        }

        public static void Save()
        {
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, object> p in Prefs)
            {
                string type = p.Value is int ? "i" : p.Value is float ? "f" : "s";
                lines.Add(type + "\t" + p.Key + "\t" + Uri.EscapeDataString(Convert.ToString(p.Value, CultureInfo.InvariantCulture)));
            }
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            File.WriteAllLines(FilePath, lines);
        }

        static T Get<T>(string key, T defaultValue)
        {
            object value;
            return Prefs.TryGetValue(key, out value) && value is T ? (T)value : defaultValue;
        }

        public static int GetInt(string key, int defaultValue = 0) { return Get(key, defaultValue); }
        public static float GetFloat(string key, float defaultValue = 0) { return Get(key, defaultValue); }
        public static string GetString(string key, string defaultValue = "") { return Get(key, defaultValue); }
        public static void SetInt(string key, int value) { Prefs[key] = value; }
        public static void SetFloat(string key, float value) { Prefs[key] = value; }
        public static void SetString(string key, string value) { Prefs[key] = value; }
        public static bool HasKey(string key) { return Prefs.ContainsKey(key); }
        public static void DeleteAll() { Prefs.Clear(); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) { random = new System.Random(seed); }
        public static int Range(int min, int max) { return max > min ? random.Next(min, max) : min; }
        public static float Range(float min, float max) { return min + (float)random.NextDouble() * (max - min); }
        public static float value { get { return (float)random.NextDouble(); } }
    }

    public static class Mathf
    {
        public static float Floor(float f) { return (float)Math.Floor(f); }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Clamp01(float value) { return value < 0 ? 0 : value > 1 ? 1 : value; }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * Clamp01(t); }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(Mathf.Lerp(a.x, b.x, t), Mathf.Lerp(a.y, b.y, t), Mathf.Lerp(a.z, b.z, t));
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1, 1, 1, 1); } }

        public static Color Lerp(Color x, Color y, float t)
        {
            return new Color(Mathf.Lerp(x.r, y.r, t), Mathf.Lerp(x.g, y.g, t), Mathf.Lerp(x.b, y.b, t), Mathf.Lerp(x.a, y.a, t));
        }
    }

    public static class Application
    {
        public static int targetFrameRate;

        // No browser here: the address is printed.
        public static void OpenURL(string url) { Host.Print("open " + url); }

        public static void LoadLevel(string name) { Host.LoadAfterFrame(name); }
    }

    public static class Debug
    {
        public static void Log(object message) { Host.Print(Convert.ToString(message)); }
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    /// <summary>
    /// No sound here: Play prints which source plays.
    /// </summary>
    public class AudioSource : MonoBehaviour
    {
        public bool playOnAwake = true;
        bool paused;
        public bool isPlaying { get; private set; }

        void Awake()
        {
            if (playOnAwake)
                Play();
        }

        public void Play()
        {
            isPlaying = true;
            paused = false;
            Host.Print("sound: " + name);
        }

        public void Pause()
        {
            paused = paused || isPlaying;
            isPlaying = false;
        }

        public void UnPause()
        {
            isPlaying = isPlaying || paused;
            paused = false;
        }
    }

    public class Camera : Behaviour { }
    public class AudioListener : Behaviour { }
    public class Animator : Behaviour { }

    /// <summary>
    /// Art is blank here: a sprite is only its name.
    /// </summary>
    public class Sprite : Object
    {
        public Sprite(string name) { this.name = name; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public abstract class PropertyAttribute : Attribute { }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field)]
    public class FormerlySerializedAs : Attribute
    {
        /// <summary>
        /// The old name is dropped here; Unity keeps it and uses it to read data saved under that
        /// name.
        /// </summary>
        public FormerlySerializedAs(string oldName) { }
    }
}
