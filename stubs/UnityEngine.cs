// Stand-in for the Unity engine (UnityEngine), which cannot be had here. It holds only the members that
// the game's scripts call, written from those calls; Engine.cs beside it runs the frames.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>Destroys a GameObject at the end of the frame, or at the end of the frame t seconds later.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            // Engine later removes only GameObjects from this list; a Component passed here stays,
            // unlike Unity, which destroys components too.
            Engine.destroys.Add((obj, Engine.time + t));
        }

        /// <summary>
        /// Clones a GameObject with its children and components; references inside the clone that
        /// pointed at the original's parts point at the clone's.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(original as GameObject, null, map);
            foreach (Component c in map.Values.OfType<Component>())
                for (Type t = c.GetType(); t != typeof(Object); t = t.BaseType)
                    foreach (var f in t.GetFields(Engine.Members | System.Reflection.BindingFlags.DeclaredOnly))
                        if (f.GetValue(c) is Object o && map.TryGetValue(o, out Object copy))
                            f.SetValue(c, copy);
            // Awake runs here even for clones of inactive objects, and AddComponent does the same;
            // Unity defers Awake until the object is active.
            foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour>())
                Engine.Call(b, "Awake");
            return clone as T;
        }

        static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            // The clone keeps the original's name; Unity appends "(Clone)".
            var go = new GameObject(original.name);
            go.activeSelf = original.activeSelf;
            go.transform.parent = parent;
            go.transform.localPosition = original.transform.localPosition;
            go.transform.localEulerAngles = original.transform.localEulerAngles;
            map[original] = go;
            map[original.transform] = go.transform;
            foreach (Component c in original.components.Where(c => !(c is Transform)))
            {
                // Every field is copied as is, started and other unserialized ones included, and
                // lists and other reference fields stay shared with the original; Unity copies
                // through serialization and runs Start on each clone.
                var copy = (Component)c.MemberwiseClone();
                go.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in original.transform.children)
                CloneTree(child.gameObject, go.transform, map);
            return go;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        public bool activeSelf { get; internal set; } = true;
        public Transform transform { get; }
        public GameObject gameObject => this;

        public GameObject(string name = "New Game Object")
        {
            this.name = name;
            Engine.objects.Add(this);
            transform = new Transform();
            Add(transform);
        }

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            // Only the flag changes; Unity also calls OnEnable or OnDisable here, and Awake on
            // first activation.
            activeSelf = value;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        /// <summary>Adds a component and calls its Awake; text components also get the renderer that draws them.</summary>
        public T AddComponent<T>() where T : Component, new()
        {
            var c = new T();
            Add(c);
            if (c is TextMesh || c is TMPro.TextMeshPro)
                AddComponent<MeshRenderer>();
            if (c is MonoBehaviour)
                Engine.Call(c, "Awake");
            return c;
        }

        internal void Add(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            if (c is MonoBehaviour b)
                Engine.behaviours.Add(b);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        /// <summary>What the component shows on screen, for Engine.Screen; null when it draws nothing.</summary>
        internal virtual string Draw() => null;
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;

        public Transform parent
        {
            get { return _parent; }
            set
            {
                // The local position is kept, so the world position shifts; Unity's parent setter
                // keeps the world position.
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
            }
        }

        /// <summary>The world position; a child sits at its parent's position plus its own offset.</summary>
        public Vector3 position
        {
            // Parent rotation and scale are ignored, unlike Unity, which composes them.
            get { return parent == null ? localPosition : parent.position + localPosition; }
            set { localPosition = parent == null ? value : value - parent.position; }
        }

        public Quaternion rotation
        {
            // This is the local rotation; Unity's rotation is the world one.
            get { return Quaternion.Euler(localEulerAngles.x, localEulerAngles.y, localEulerAngles.z); }
            set { localEulerAngles = value.eulerAngles; }
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        /// <summary>Runs the named coroutine up to its first yield; a yield return null resumes next frame.</summary>
        public void StartCoroutine(string methodName)
        {
            // Whatever is yielded, the routine resumes next frame, and Engine steps it while its
            // object is inactive; Unity stops coroutines on deactivation.
            var body = (System.Collections.IEnumerator)GetType().GetMethod(methodName, Engine.Members).Invoke(this, null);
            var routine = (this, methodName, body);
            Engine.routines.Add(routine);
            if (!body.MoveNext())
                Engine.routines.Remove(routine);
        }

        public void StopCoroutine(string methodName)
        {
            Engine.routines.RemoveAll(r => r.owner == this && r.name == methodName);
        }
    }

    public class HideInInspector : Attribute { }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
        public override string ToString() => $"({x:F2}, {y:F2})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z = 0f) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 up => new Vector3(0f, 1f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public float magnitude => Mathf.Sqrt(Dot(this, this));
        /// <summary>A vector too short to have a direction, the zero vector among them, normalizes to zero.</summary>
        public Vector3 normalized => magnitude > 1e-5f ? this * (1f / magnitude) : new Vector3(0f, 0f, 0f);
        public void Normalize() { this = normalized; }
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    /// <summary>Holds a rotation as its Euler angles, which is all that the scripts set.</summary>
    public struct Quaternion
    {
        internal Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }
        static int Byte(float v) => (int)Math.Round(Mathf.Clamp(v, 0f, 1f) * 255);
        public override string ToString() => $"#{Byte(r):X2}{Byte(g):X2}{Byte(b):X2}{Byte(a):X2}";
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Mathf
    {
        public const float Rad2Deg = (float)(180 / Math.PI);
        public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Max(float a, float b) => Math.Max(a, b);
        public static float Floor(float f) => (float)Math.Floor(f);
        public static float Ceil(float f) => (float)Math.Ceiling(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        /// <summary>1 for zero and above, -1 below.</summary>
        public static float Sign(float f) => f >= 0f ? 1f : -1f;
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0f, 1f);

        /// <summary>The signed shortest turn from current to target, in (-180, 180].</summary>
        public static float DeltaAngle(float current, float target)
        {
            float diff = (target - current) % 360f;
            if (diff < 0f)
                diff += 360f;
            return diff > 180f ? diff - 360f : diff;
        }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            // A seed makes a run repeatable, but not with Unity's numbers for that seed.
            generator = new System.Random(seed);
        }

        /// <summary>An int from min up to max, max left out.</summary>
        public static int Range(int min, int max) => generator.Next(min, max);

        /// <summary>A float from min to max, both in.</summary>
        public static float Range(float min, float max) => min + (max - min) * (float)(generator.Next() / (double)(int.MaxValue - 1));
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>The pointer, in screen pixels; the start presses, moves and releases it from typed commands.</summary>
    public static class Input
    {
        static bool held, pressedThisFrame;
        public static Vector3 mousePosition { get; private set; }
        /// <summary>
        /// The button argument is ignored, so every button reads as the one pointer; Unity tells
        /// buttons apart.
        /// </summary>
        public static bool GetMouseButton(int button) => held;
        public static bool GetMouseButtonDown(int button) => pressedThisFrame;

        public static void Press(float x, float y)
        {
            held = pressedThisFrame = true;
            mousePosition = new Vector3(x, y, 0f);
        }

        public static void Move(float x, float y)
        {
            mousePosition = new Vector3(x, y, 0f);
        }

        public static void Release()
        {
            held = pressedThisFrame = false;
        }

        internal static void EndFrame()
        {
            pressedThisFrame = false;
        }
    }

    /// <summary>Kept in a plain text file in the working directory, one key and value a line, so that values survive a restart.</summary>
    public static class PlayerPrefs
    {
        const string FileName = "playerprefs.txt";

        static Dictionary<string, string> Load()
        {
            return File.Exists(FileName)
                ? File.ReadAllLines(FileName).Select(l => l.Split('\t', 2)).ToDictionary(p => p[0], p => p[1])
                : new Dictionary<string, string>();
        }

        static void Save(string key, string value)
        {
            var values = Load();
            values[key] = value;
            File.WriteAllLines(FileName, values.Select(p => p.Key + "\t" + p.Value));
        }

        public static int GetInt(string key, int defaultValue = 0) => Load().TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Load().TryGetValue(key, out string v) ? v : defaultValue;
        public static void SetInt(string key, int value) => Save(key, value.ToString());
        public static void SetString(string key, string value) => Save(key, value);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>The identifier that the build carries; the start sets it.</summary>
        public static string identifier { get; set; }
        public static bool quitting { get; internal set; }

        public static void Quit()
        {
            // Unity ends the player; here only the flag is set, which the input and frame loops
            // check.
            Console.WriteLine("Application quit");
            quitting = true;
        }

        public static void OpenURL(string url) => Console.WriteLine("Open URL: " + url);
    }

    public class Camera : Component
    {
        public Color backgroundColor;
        /// <summary>
        /// Any object with a Camera counts, the first made; Unity picks the first enabled camera
        /// tagged MainCamera.
        /// </summary>
        public static Camera main => Engine.objects.Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    public class Material : Object
    {
        public Color color = new Color(1f, 1f, 1f);
        public Vector2 mainTextureOffset;
    }

    /// <summary>A blank placeholder: it has only its name.</summary>
    public class Sprite : Object { }

    public class Font : Object
    {
        public Material material;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material sharedMaterial;
        internal override string Draw() => enabled && sharedMaterial != null
            ? $"material {sharedMaterial.name} colour {sharedMaterial.color} offset {sharedMaterial.mainTextureOffset}" : null;
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        internal override string Draw() => enabled ? "sprite " + sprite?.name : null;
    }

    /// <summary>Records its transform's world position each frame while active and drops points older than time.</summary>
    public class TrailRenderer : Renderer
    {
        public float time = 5f;
        readonly List<(Vector3 point, float at)> points = new List<(Vector3, float)>();
        public int positionCount => points.Count;
        public Vector3 GetPosition(int index) => points[index].point;

        internal void Record()
        {
            points.RemoveAll(p => p.at < Engine.time - time);
            points.Add((transform.position, Engine.time));
        }

        internal override string Draw() => positionCount + " trail points";
    }

    public class Animator : Component
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => bools[name] = value;
        internal override string Draw() => bools.Any(b => b.Value) ? "animator " + string.Join(" ", bools.Where(b => b.Value).Select(b => b.Key)) : null;
    }

    public enum TextAnchor { MiddleCenter }

    public class TextMesh : Component
    {
        public string text;
        public Font font;
        public TextAnchor anchor;
        public int fontSize;
        public Color color;
        internal override string Draw() => $"mesh text \"{text}\" size {fontSize} colour {color}";
    }
}

namespace UnityEngine.UI
{
    public class Image : Component
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        internal override string Draw() => "image " + sprite?.name + (fillAmount < 1f ? $" fill {fillAmount:F2}" : "");
    }

    public class Text : Component
    {
        public string text;
        internal override string Draw() => $"text \"{text}\"";
    }
}
