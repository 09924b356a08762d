// Stand-in for the Unity engine (UnityEngine, UnityEngine.Networking): a plain object model with components,
// a fixed-step loop and scene loads, holding only what the plug-in, the example's host part and the tests call.
// It is not Unity; Engine is the stand-in's own loop, which the host drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }
        internal bool destroyed;

        public static implicit operator bool(Object o) => o != null && !o.destroyed;

        /// <summary>
        /// Destroy takes effect at once, firing OnDestroy and removing the object from the live
        /// list and from its parent. Unity instead defers Destroy to the end of the current frame.
        /// </summary>
        public static void Destroy(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                go.destroyed = true;
                Engine.live.Remove(go);
                foreach (Component c in go.components.ToArray()) Destroy(c);
                foreach (Transform child in go.transform.children.ToArray()) Destroy(child.gameObject);
                go.transform.parent?.children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                Engine.Call(c, "OnDestroy");
            }
        }

        public static void DontDestroyOnLoad(Object o) =>
            ((o as Component)?.gameObject ?? (GameObject)o).kept = true;

        /// <summary>A new object with a new instance of each component of the original, public fields copied.</summary>
        public static GameObject Instantiate(GameObject original)
        {
            // Only the object's own components and their public fields are copied. Unity's
            // Instantiate also clones child objects and serialized private fields.
            GameObject go = new GameObject(original.name + "(Clone)") { layer = original.layer };
            foreach (Component c in original.components)
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType());
                foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                    f.SetValue(copy, f.GetValue(c));
                copy.gameObject = go;
                go.components.Add(copy);
            }
            foreach (Component c in go.components.ToArray()) Engine.Call(c, "Awake");
            return go;
        }

        public static T[] FindObjectsOfType<T>() where T : Component =>
            Engine.live.SelectMany(go => go.components.OfType<T>()).ToArray();
    }

    public class ScriptableObject : Object { }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool kept;
        public int layer;
        public Transform transform { get; }

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.live.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T c = new T { gameObject = this };
            components.Add(c);
            Engine.Call(c, "Awake");
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && c) return t;
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;
        internal readonly List<(IEnumerator routine, float wait)> coroutines = new List<(IEnumerator, float)>();

        public void StartCoroutine(IEnumerator routine) => Engine.Advance(this, routine);
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class Transform : Component
    {
        internal Transform parent;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;

        /// <summary>
        /// Only the parents' positions are added here and in InverseTransformPoint. Unity also
        /// applies the parents' rotation and scale.
        /// </summary>
        public Vector3 position
        {
            get => parent != null ? parent.position + localPosition : localPosition;
            set => localPosition = parent != null ? value - parent.position : value;
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays) position = world;
        }

        public Vector3 InverseTransformPoint(Vector3 point) => point - position;
    }

    public class SphereCollider : Component
    {
        public bool isTrigger;
        public float radius = 0.5f;
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => default;
        public float sqrMagnitude => x * x + y * y + z * z;
        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a - b).sqrMagnitude);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public override string ToString() => FormattableString.Invariant($"({x:0.00}, {y:0.00}, {z:0.00})");
    }

    public struct Quaternion
    {
        /// <summary>
        /// The Euler angles are kept as given, unlike Unity, which stores a normalized rotation as
        /// x, y, z and w.
        /// </summary>
        public Vector3 eulerAngles;
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { eulerAngles = new Vector3(x, y, z) };
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
        public static int Max(int a, int b) => Math.Max(a, b);
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Random
    {
        static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float Range(float min, float max) => min + (float)rng.NextDouble() * (max - min);
        /// <summary>The upper bound is excluded.</summary>
        public static int Range(int min, int max) => max <= min ? min : rng.Next(min, max);
    }

    /// <summary>The stand-in's own loop: the host steps fixed frames and loads scenes.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> live = new List<GameObject>();

        internal static void Call(object target, string method) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)
                ?.Invoke(target, null);

        /// <summary>One fixed frame: pending Starts, FixedUpdate of enabled behaviours, coroutines.</summary>
        public static void Step()
        {
            // Step never calls Update or LateUpdate, which Unity runs every rendered frame, and
            // coroutines advance only here, after FixedUpdate.
            MonoBehaviour[] all = live.ToArray().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToArray();
            foreach (MonoBehaviour b in all)
                if (b && b.enabled && !b.started) { b.started = true; Call(b, "Start"); }
            foreach (MonoBehaviour b in all)
                if (b && b.enabled) Call(b, "FixedUpdate");
            foreach (MonoBehaviour b in all)
            {
                var running = b.coroutines.ToArray();
                b.coroutines.Clear();
                foreach (var (routine, wait) in running)
                {
                    if (!b) break;
                    if (wait - Time.fixedDeltaTime > 0f) b.coroutines.Add((routine, wait - Time.fixedDeltaTime));
                    else Advance(b, routine);
                }
            }
        }

        internal static void Advance(MonoBehaviour b, IEnumerator routine)
        {
            if (routine.MoveNext())
                b.coroutines.Add((routine, (routine.Current as WaitForSeconds)?.seconds ?? 0f));
        }

        /// <summary>Destroys every object that DontDestroyOnLoad did not keep.</summary>
        public static void LoadScene()
        {
            foreach (GameObject go in live.ToArray())
                if (!Root(go).kept) Object.Destroy(go);
        }

        /// <summary>Destroys everything, kept objects too: a fresh process for the next session.</summary>
        public static void Clear()
        {
            foreach (GameObject go in live.ToArray()) Object.Destroy(go);
        }

        /// <summary>Takes an object out of the scene, as an asset that Instantiate copies.</summary>
        public static GameObject Prefab(GameObject go)
        {
            live.Remove(go);
            return go;
        }

        internal static bool IsKept(GameObject go) => Root(go).kept;

        static GameObject Root(GameObject go) => go.transform.parent != null ? Root(go.transform.parent.gameObject) : go;
    }
}

namespace UnityEngine.Networking
{
    public static class NetworkServer
    {
        public static bool active;
    }
}
