// Stand-in for the Unity engine (UnityEngine), which only runs inside the game: objects, GameObjects and their
// components, the few maths types the mod uses, Random, Time, a rigid body and asset bundles in the placeholder
// text format. Time.Step is the host's call that advances game time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        private static readonly List<Object> s_live = new List<Object>();
        private static readonly List<(Object target, float due)> s_pendingDestroys = new List<(Object, float)>();
        private static int s_nextId;
        private int m_instanceId = ++s_nextId;
        private bool m_destroyed;

        public string name { get; set; }

        public Object()
        {
            s_live.Add(this);
        }

        public static implicit operator bool(Object o) => o is not null && !o.m_destroyed;
        public static bool operator ==(Object a, Object b) => a ? ReferenceEquals(a, b) : !b;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => this == other as Object;
        // As in Unity: the instance id, not anything derived from the name.
        public override int GetHashCode() => m_instanceId;
        /// <summary>
        /// Gives only the name; Unity's ToString adds the type in parentheses, as in "Player
        /// (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => name;

        /// <summary>
        /// Copies a component on its own; Unity's Instantiate of a component clones its whole
        /// GameObject and returns the matching component.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object => Copy(original, original.name + "(Clone)");

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            T copy = Copy(original, original.name + "(Clone)", wake: false);
            if (copy is GameObject go)
            {
                go.transform.position = position;
                go.transform.rotation = rotation;
            }
            Wake(copy);
            return copy;
        }

        // Copies an object with its field values (a GameObject with its components), names it and wakes it.
        internal static T Copy<T>(T original, string name, bool wake = true) where T : Object
        {
            T copy;
            if (original is GameObject source)
            {
                GameObject go = new GameObject(name);
                go.transform.position = source.transform.position;
                go.transform.rotation = source.transform.rotation;
                foreach (Component component in source.Components)
                {
                    Component clone = (Component)component.CloneFields();
                    clone.gameObject = go;
                    go.Components.Add(clone);
                }
                copy = go as T;
            }
            else
            {
                copy = (T)original.CloneFields();
                copy.name = name;
            }
            if (wake)
            {
                Wake(copy);
            }
            return copy;
        }

        internal Object CloneFields()
        {
            // MemberwiseClone is shallow, so a clone shares its lists and arrays with the
            // original; Unity's Instantiate gives a clone its own copies of serialized lists and
            // arrays.
            Object clone = (Object)MemberwiseClone();
            clone.m_instanceId = ++s_nextId;
            s_live.Add(clone);
            return clone;
        }

        // Runs Awake and OnEnable, private ones too, on an object or on each component of a GameObject.
        internal static void Wake(Object o)
        {
            foreach (Object target in o is GameObject go ? go.Components.ToArray() : new[] { o })
            {
                Send(target, "Awake");
                Send(target, "OnEnable");
            }
        }

        internal static void Send(Object target, string message)
        {
            for (Type type = target.GetType(); type != null; type = type.BaseType)
            {
                MethodInfo method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method != null)
                {
                    method.Invoke(target, null);
                    return;
                }
            }
        }

        public static void Destroy(Object obj, float t = 0f)
        {
            s_pendingDestroys.Add((obj, Time.time + t));
        }

        public static Object[] FindObjectsOfType(Type type) => s_live.Where(type.IsInstanceOfType).ToArray();

        internal static IEnumerable<Object> Live => s_live.ToArray();

        internal static void RunDueDestroys()
        {
            foreach (var pending in s_pendingDestroys.Where(p => p.due <= Time.time).ToArray())
            {
                s_pendingDestroys.Remove(pending);
                pending.target.DestroyNow();
            }
        }

        /// <summary>
        /// Sends neither OnDisable nor OnDestroy, which Unity calls on a destroyed behaviour.
        /// </summary>
        internal void DestroyNow()
        {
            m_destroyed = true;
            s_live.Remove(this);
            if (this is GameObject go)
            {
                go.transform.DestroyNow();
                go.Components.ForEach(c => c.DestroyNow());
            }
        }

        // Everything made so far is gone: a new game.
        internal static void ResetAll()
        {
            s_live.ForEach(o => o.m_destroyed = true);
            s_live.Clear();
            s_pendingDestroys.Clear();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> Components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
        }

        public Transform transform { get; }

        public Component AddComponent(Type componentType)
        {
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.gameObject = this;
            Components.Add(component);
            Wake(component);
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();
        // No hierarchy here: a GameObject's own components are all its children have.
        public T GetComponentInChildren<T>() => GetComponent<T>();
        public T[] GetComponentsInChildren<T>() => Components.OfType<T>().ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation = Quaternion.identity;
        public Vector3 forward => rotation * Vector3.forward;
    }

    public class Behaviour : Component
    {
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Create(typeof(T), "");

        internal static ScriptableObject Create(Type type, string name)
        {
            ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
            instance.name = name;
            Wake(instance);
            return instance;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 forward => new Vector3(0f, 0f, 1f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public Vector3 normalized => magnitude > 1E-05f ? this * (1f / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

        // Degrees, applied as Unity does: z, then x, then y.
        public static Quaternion Euler(float x, float y, float z)
        {
            double rad = Math.PI / 360.0;
            double sx = Math.Sin(x * rad), cx = Math.Cos(x * rad);
            double sy = Math.Sin(y * rad), cy = Math.Cos(y * rad);
            double sz = Math.Sin(z * rad), cz = Math.Cos(z * rad);
            return new Quaternion(
                (float)(cy * sx * cz + sy * cx * sz),
                (float)(sy * cx * cz - cy * sx * sz),
                (float)(cy * cx * sz - sy * sx * cz),
                (float)(cy * cx * cz + sy * sx * sz));
        }

        // v + 2w(q x v) + 2q x (q x v)
        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            Vector3 t = new Vector3(q.y * v.z - q.z * v.y, q.z * v.x - q.x * v.z, q.x * v.y - q.y * v.x) * 2f;
            return v + t * q.w + new Vector3(q.y * t.z - q.z * t.y, q.z * t.x - q.x * t.z, q.x * t.y - q.y * t.x);
        }
    }

    public static class Random
    {
        private static System.Random s_random = new System.Random();

        public static void InitState(int seed)
        {
            s_random = new System.Random(seed);
        }

        // Max exclusive; min when max <= min.
        public static int Range(int min, int max) => max <= min ? min : s_random.Next(min, max);

        public static Vector2 insideUnitCircle
        {
            get
            {
                double radius = Math.Sqrt(s_random.NextDouble());
                double angle = s_random.NextDouble() * 2.0 * Math.PI;
                return new Vector2((float)(radius * Math.Cos(angle)), (float)(radius * Math.Sin(angle)));
            }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        /// <summary>
        /// Fixed at 0.02 s, Unity's default, which a Unity project can change.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;

        // Host: advances game time by dt, updates every live behaviour, then runs the Destroys that are due.
        public static void Step(float dt)
        {
            time += dt;
            deltaTime = dt;
            // Only Update is sent; Unity also runs FixedUpdate and LateUpdate.
            foreach (Object behaviour in Object.FindObjectsOfType(typeof(MonoBehaviour)))
            {
                if (behaviour)
                {
                    Object.Send(behaviour, "Update");
                }
            }
            Object.RunDueDestroys();
        }

        internal static void Reset()
        {
            time = 0f;
            deltaTime = 0f;
        }
    }

    public enum ForceMode
    {
        Force = 0,
        Impulse = 1
    }

    // Mass 1: an impulse adds to the velocity at once, a force over one fixed step.
    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>
        /// Velocity is only stored: no step moves the body's position and no gravity is added,
        /// unlike Unity's physics.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            velocity += mode == ForceMode.Impulse ? force : force * Time.fixedDeltaTime;
        }
    }

    public class AudioSource : Behaviour
    {
        public Audio.AudioMixerGroup outputAudioMixerGroup;
    }

    public class Sprite : Object
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    // Reads the placeholder format, one asset a line: "AssetName TypeName [ComponentTypeName ...]".
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            using StreamReader reader = new StreamReader(stream);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length < 2)
                {
                    continue;
                }
                Type type = FindType(words[1]);
                Object asset;
                if (type == typeof(GameObject))
                {
                    GameObject go = new GameObject(words[0]);
                    foreach (string component in words.Skip(2))
                    {
                        go.AddComponent(FindType(component));
                    }
                    asset = go;
                }
                else
                {
                    asset = ScriptableObject.Create(type, words[0]);
                }
                bundle.m_assets[words[0]] = asset;
            }
            return bundle;
        }

        private static Type FindType(string typeName)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .Select(a => a.GetType("UnityEngine." + typeName) ?? a.GetType(typeName))
                .FirstOrDefault(t => t != null) ?? throw new TypeLoadException("No type " + typeName);
        }

        public T LoadAsset<T>(string name) where T : Object => m_assets.TryGetValue(name, out Object asset) ? asset as T : null;
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
