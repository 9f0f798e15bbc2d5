// The stand-in's own host, in place of the Unity player: it registers scenes by name, loads one,
// sends the scripts their messages, runs or steps frames, and plays from typed commands.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

namespace StandIn
{
    public static class Host
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static bool building;
        static string pendingScene;
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        /// <summary>Seconds a frame lasts; 0 runs frames in real time.</summary>
        public static float frameLength;
        public static bool quit;

        public static void Print(string line) { Console.WriteLine(line); }

        public static void Register(string name, Action build) { scenes[name] = build; }

        /// <summary>Ends the scene and builds the one registered under that name, then wakes it.</summary>
        public static void Load(string name)
        {
            // A scene load in Unity completes in a later frame, but this tears down the old scene
            // and builds the new one at once, inside the caller's frame. LoadAfterFrame gives the
            // deferred form, handled at the next Step.
            foreach (GameObject root in roots.ToArray())
                Destroy(root);
            building = true;
            scenes[name]();
            building = false;
            foreach (GameObject root in roots.ToArray())
                Sync(root);
        }

        internal static void LoadAfterFrame(string name) { pendingScene = name; }

        /// <summary>Takes an object out of the scene, as a prefab: nothing finds it and it gets no messages.</summary>
        public static void Prefab(GameObject prefab)
        {
            roots.Remove(prefab);
            prefab.inScene = false;
        }

        /// <summary>Runs OnValidate on every component below root, as the editor does before it saves a scene.</summary>
        public static void Validate(GameObject root)
        {
            foreach (MonoBehaviour b in root.GetComponentsInChildren<MonoBehaviour>(true))
                Send(b, "OnValidate");
        }

        public static void Step(float seconds)
        {
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                Load(name);
            }
            Time.frameCount++;
            // Unity measures realtimeSinceStartup by the wall clock, but here it only advances by
            // the stepped seconds. With frameLength set, Wait therefore counts simulated time.
            Time.realtimeSinceStartup += seconds;
            Time.unscaledDeltaTime = seconds;
            // Unlike Unity, this does not cap deltaTime at Time.maximumDeltaTime, so a long stall
            // between real-time frames becomes one large step.
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;

            // Unlike Unity's loop, FixedUpdate is never sent. Each frame runs only Start, Update,
            // coroutines and LateUpdate.
            List<MonoBehaviour> live = new List<MonoBehaviour>(All<MonoBehaviour>(false));
            foreach (MonoBehaviour b in live)
            {
                if (b.live && !b.started)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (MonoBehaviour b in live)
                if (b.live)
                    Send(b, "Update");
            foreach (MonoBehaviour b in live)
            {
                foreach (Coroutine c in b.routines.ToArray())
                    if (b.live && b.routines.Contains(c) && c.Ready && !c.Step())
                        b.routines.Remove(c);
            }
            foreach (MonoBehaviour b in live)
                if (b.live)
                    Send(b, "LateUpdate");
        }

        /// <summary>One frame: of frameLength, or of the real time since the last one.</summary>
        public static void Frame()
        {
            if (frameLength > 0)
            {
                Step(frameLength);
                return;
            }
            Thread.Sleep(15);
            double now = clock.Elapsed.TotalSeconds;
            Step((float)(now - lastFrame));
            lastFrame = now;
        }

        public static void Wait(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds;
            while (Time.realtimeSinceStartup < end && !quit)
                Frame();
        }

        /// <summary>Quits as Unity does: every object is disabled and destroyed, PlayerPrefs saved.</summary>
        public static void Quit()
        {
            foreach (GameObject root in roots.ToArray())
                Destroy(root);
            PlayerPrefs.Save();
            quit = true;
        }

        /// <summary>Plays in real time, one typed command a line, until quit or the end of input.</summary>
        public static void Run(TextReader input)
        {
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                    lines.Add(line);
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();
            lastFrame = clock.Elapsed.TotalSeconds;
            while (!quit)
            {
                string line;
                try
                {
                    Frame();
                    if (lines.TryTake(out line))
                        Command(line);
                    else if (lines.IsCompleted)
                        Quit();
                }
                catch (Exception e)
                {
                    Print("error: " + e.Message);
                }
            }
        }

        public static void Command(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1] : "";
            switch (words[0])
            {
                case "tap":
                    Button button = Find<Button>(rest, b => b.interactable);
                    if (button == null)
                        Print("no active button " + rest);
                    else
                        button.onClick.Invoke();
                    break;
                case "type":
                    string[] parts = rest.Split(new[] { ' ' }, 2);
                    InputField field = Find<InputField>(parts[0], f => f.interactable);
                    if (field == null)
                    {
                        Print("no active input field " + parts[0]);
                        break;
                    }
                    field.text = parts.Length > 1 ? parts[1] : "";
                    field.onEndEdit.Invoke(field.text);
                    break;
                case "point":
                case "leave":
                    EventTrigger trigger = Find<EventTrigger>(rest, t => true);
                    if (trigger == null)
                        Print("nothing to point at: " + rest);
                    else
                        (words[0] == "point" ? trigger.pointerEnter : trigger.pointerExit).Invoke();
                    break;
                case "wait":
                    float seconds;
                    if (float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds))
                        Wait(seconds);
                    else
                        Print("wait takes seconds");
                    break;
                case "show":
                    StringBuilder screen = new StringBuilder();
                    foreach (GameObject root in roots.ToArray())
                        Show(root, 0, screen);
                    Console.Write(screen);
                    break;
                case "quit":
                    Quit();
                    break;
                case "":
                    break;
                default:
                    Print("unknown command " + words[0] + " (tap, type, point, leave, wait, show, quit)");
                    break;
            }
        }

        /// <summary>The active component whose object's name, or first text below it, is label.</summary>
        static T Find<T>(string label, Predicate<T> usable) where T : Component
        {
            foreach (T c in All<T>(false))
            {
                Text text = c.GetComponentInChildren<Text>();
                if (usable(c) && (string.Equals(c.name, label, StringComparison.OrdinalIgnoreCase)
                    || text != null && string.Equals(text.text, label, StringComparison.OrdinalIgnoreCase)))
                    return c;
            }
            return null;
        }

        // The plain stand-in for a renderer: active texts, input fields, buttons and sprites.
        static void Show(GameObject g, int depth, StringBuilder screen)
        {
            if (!g.activeInHierarchy)
                return;
            List<string> parts = new List<string>();
            InputField field = g.GetComponent<InputField>();
            foreach (Component c in g.components)
            {
                Image image = c as Image;
                Text text = c as Text;
                if (image != null && image.enabled && image.sprite != null)
                    parts.Add("<" + image.sprite.name + (image.fillAmount < 1 ? " " + (int)(image.fillAmount * 100) + "%" : "") + ">");
                else if (text != null && text.color.a > 0 && text.text != "")
                    parts.Add("\"" + text.text.Replace("\n", " ") + "\"");
                else if (c is Button)
                    parts.Add("[" + g.name + (((Button)c).interactable ? "" : " (off)") + "]");
                else if (field != null && c == field)
                    parts.Add("[" + g.name + ": " + (field.textComponent != null ? field.textComponent.text : field.text) + "]");
            }
            if (parts.Count > 0)
                screen.Append(new string(' ', 2 * depth)).AppendLine(string.Join(" ", parts));
            if (field == null)
                foreach (Transform child in g.transform.children.ToArray())
                    Show(child.gameObject, parts.Count > 0 ? depth + 1 : depth, screen);
        }

        /// <summary>The components of the scene in hierarchy order.</summary>
        internal static IEnumerable<T> All<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            foreach (GameObject root in roots.ToArray())
                Collect(root, includeInactive, found);
            return found;
        }

        internal static void Collect<T>(GameObject g, bool includeInactive, List<T> found)
        {
            if (g.destroyed || !includeInactive && !g.activeInHierarchy)
                return;
            foreach (Component c in g.components)
                if (c is T t)
                    found.Add(t);
            foreach (Transform child in g.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, found);
        }

        /// <summary>Sends Awake, OnEnable and OnDisable where an object's activity in the hierarchy changed.</summary>
        internal static void Sync(GameObject g)
        {
            if (building || g.destroyed)
                return;
            foreach (Component c in g.components.ToArray())
            {
                MonoBehaviour b = c as MonoBehaviour;
                bool on = g.activeInHierarchy;
                if (b == null || b.live == on)
                    continue;
                if (on && !b.awoken)
                {
                    b.awoken = true;
                    Send(b, "Awake");
                    if (b.live || !g.activeInHierarchy)
                        continue;
                }
                b.live = on;
                if (!on)
                    b.routines.Clear();
                Send(b, on ? "OnEnable" : "OnDisable");
            }
            foreach (Transform child in g.transform.children.ToArray())
                if (child.parent == g.transform)
                    Sync(child.gameObject);
        }

        /// <summary>Disables every behaviour below g, then destroys them, as Unity does at a scene's end.</summary>
        internal static void Destroy(GameObject g)
        {
            // Unity's Object.Destroy waits until the end of the frame, but this sends OnDisable
            // and OnDestroy and detaches the object immediately.
            if (g.destroyed)
                return;
            List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
            Collect(g, true, behaviours);
            foreach (MonoBehaviour b in behaviours)
            {
                if (b.live && !b.destroyed)
                {
                    b.live = false;
                    b.routines.Clear();
                    Send(b, "OnDisable");
                }
            }
            foreach (MonoBehaviour b in behaviours)
                if (b.awoken && !b.destroyed)
                    Send(b, "OnDestroy");
            MarkDestroyed(g);
            if (g.transform.parent == null)
                roots.Remove(g);
            else
                g.transform.parent.children.Remove(g.transform);
        }

        static void MarkDestroyed(GameObject g)
        {
            g.destroyed = true;
            foreach (Component c in g.components)
                c.destroyed = true;
            foreach (Transform child in g.transform.children)
                MarkDestroyed(child.gameObject);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Calls a message method by name, private ones too, as Unity does.</summary>
        static void Send(MonoBehaviour b, string message)
        {
            MethodInfo m;
            if (!messages.TryGetValue((b.GetType(), message), out m))
            {
                for (Type t = b.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(b.GetType(), message)] = m;
            }
            if (m == null)
                return;
            try
            {
                // Only parameterless methods are found, and the return value is dropped. A Start
                // declared as IEnumerator therefore never runs as a coroutine here, while Unity
                // would run it as one.
                m.Invoke(b, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        /// <summary>
        /// Clones the whole hierarchy of original with its components and their fields; references
        /// inside it point at the clones. The clone wakes at once when it is active in the hierarchy.
        /// </summary>
        internal static T Clone<T>(T original, Transform parent) where T : UnityEngine.Object
        {
            GameObject source = (original as Component)?.gameObject ?? (GameObject)(UnityEngine.Object)original;
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CloneTree(source, map);
            foreach (KeyValuePair<object, object> pair in new List<KeyValuePair<object, object>>(map))
                if (pair.Key is Component && !(pair.Key is Transform))
                    CopyFields(pair.Key, pair.Value, map);
            copy.name = source.name + "(Clone)";
            copy.transform.SetParent(parent, false);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<object, object> map)
        {
            GameObject copy = new GameObject(source.name);
            copy.active = false;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component c in source.components)
            {
                if (c is Transform)
                    continue;
                Component clone = (Component)Activator.CreateInstance(c.GetType());
                copy.Attach(clone);
                map[c] = clone;
            }
            foreach (Transform child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            copy.active = source.active;
            return copy;
        }

        static void CopyFields(object source, object copy, Dictionary<object, object> map)
        {
            for (Type t = source.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(copy, CopyValue(f.GetValue(source), map));
        }

        // Lists, arrays and [Serializable] classes are copied; references to cloned objects remapped.
        static object CopyValue(object value, Dictionary<object, object> map)
        {
            if (value == null)
                return null;
            object mapped;
            if (value is UnityEngine.Object)
                return map.TryGetValue(value, out mapped) ? mapped : value;
            Type type = value.GetType();
            IList list = value as IList;
            if (list != null && (type.IsArray || type.IsGenericType))
            {
                IList copy = type.IsArray ? Array.CreateInstance(type.GetElementType(), list.Count) : (IList)Activator.CreateInstance(type);
                for (int i = 0; i < list.Count; i++)
                {
                    if (type.IsArray)
                        copy[i] = CopyValue(list[i], map);
                    else
                        copy.Add(CopyValue(list[i], map));
                }
                return copy;
            }
            if (type.IsClass && type.Assembly != typeof(object).Assembly && type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                CopyFields(value, copy, map);
                return copy;
            }
            // Any other reference, such as a Dictionary or a class without [Serializable], is
            // shared between original and clone. Unity would not copy such a field at all, and the
            // clone would keep its own initial value.
            return value;
        }
    }
}
