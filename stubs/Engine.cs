// Stand-in for the Unity player loop and renderer, which cannot be had here: Frame runs one frame of
// the objects that the start created, and Screen prints what the camera would show, as text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Engine
    {
        internal const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        /// <summary>Seconds of frames run since the scene was reset.</summary>
        public static float time { get; private set; }
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<(MonoBehaviour owner, string name, IEnumerator body)> routines = new List<(MonoBehaviour, string, IEnumerator)>();
        internal static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
        internal static readonly List<Func<float, bool>> tweens = new List<Func<float, bool>>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Empties the scene, for a fresh one.</summary>
        public static void Reset()
        {
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            destroys.Clear();
            tweens.Clear();
            time = 0f;
            Application.quitting = false;
            Input.Release();
        }

        /// <summary>Takes go and its children out of the frames and the screen, as an asset such as a prefab.</summary>
        public static void MakeAsset(GameObject go)
        {
            Remove(go);
        }

        /// <summary>
        /// One frame of length dt: Start for new components, Update for the active ones in the order they
        /// were created, the coroutines, the trails and tweens, the due Destroys, and last the press flag.
        /// </summary>
        public static void Frame(float dt)
        {
            Time.deltaTime = dt;
            time += dt;
            var waiting = routines.ToArray();
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (!b.started && b.gameObject.activeInHierarchy && behaviours.Contains(b))
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in behaviours.ToArray())
                if (b.started && b.gameObject.activeInHierarchy && behaviours.Contains(b))
                    Call(b, "Update");
            foreach (var routine in waiting)
                if (routines.Contains(routine) && !routine.body.MoveNext())
                    routines.Remove(routine);
            foreach (GameObject go in objects.Where(o => o.activeInHierarchy))
                foreach (TrailRenderer trail in go.components.OfType<TrailRenderer>())
                    trail.Record();
            tweens.RemoveAll(tween => !tween(dt));
            foreach (var due in destroys.Where(d => d.due <= time).ToArray())
            {
                destroys.Remove(due);
                if (due.obj is GameObject go)
                    Remove(go);
            }
            Input.EndFrame();
        }

        /// <summary>The camera, then each active object that draws, with what it draws.</summary>
        public static string Screen()
        {
            var screen = new StringBuilder();
            Camera camera = Camera.main;
            if (camera != null)
                screen.AppendLine($"camera {camera.transform.position} rotation {camera.transform.localEulerAngles} background {camera.backgroundColor}");
            foreach (GameObject go in objects.Where(o => o.activeInHierarchy))
            {
                var parts = go.components.Select(c => c.Draw()).Where(d => d != null).ToList();
                if (parts.Count > 0)
                    screen.AppendLine($"{go.name} {go.transform.position}{(go.transform.localEulerAngles.z != 0f ? $" angle {go.transform.localEulerAngles.z:F0}" : "")}: {string.Join(", ", parts)}");
            }
            return screen.ToString();
        }

        /// <summary>Calls a message such as Awake, Start or Update on b, when its class has one.</summary>
        internal static void Call(Component b, string message)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out MethodInfo method))
                messages[key] = method = b.GetType().GetMethod(message, Members, Type.EmptyTypes);
            method?.Invoke(b, null);
        }

        static void Remove(GameObject go)
        {
            objects.Remove(go);
            foreach (Component c in go.components)
            {
                behaviours.Remove(c as MonoBehaviour);
                routines.RemoveAll(r => r.owner == c);
            }
            foreach (Transform child in go.transform.children)
                Remove(child.gameObject);
        }
    }
}
