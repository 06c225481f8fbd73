// Stand-in for the Unity engine: a plain in-memory scene. Objects live in one list, AddComponent runs
// Awake and Object.Destroy runs OnDestroy, colliders are axis-aligned boxes, the host sets the keys.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public enum KeyCode { None, F, LeftShift }

    public enum FindObjectsSortMode { None }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public enum TextAnchor { UpperLeft, MiddleCenter }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero => new(0f, 0f, 0f);
        public static Vector3 up => new(0f, 1f, 0f);
        public static Vector3 forward => new(0f, 0f, 1f);
        public static Vector3 back => new(0f, 0f, -1f);
        public static Vector3 right => new(1f, 0f, 0f);
        public static Vector3 left => new(-1f, 0f, 0f);

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return Mathf.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        private Numerics.Quaternion _value;

        public static Quaternion identity => new() { _value = Numerics.Quaternion.Identity };

        public static Quaternion Euler(float x, float y, float z) => new()
        {
            _value = Numerics.Quaternion.CreateFromYawPitchRoll(y * Mathf.Deg2Rad, x * Mathf.Deg2Rad, z * Mathf.Deg2Rad)
        };

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            Numerics.Vector3 turned = Numerics.Vector3.Transform(new Numerics.Vector3(point.x, point.y, point.z), rotation._value);
            return new Vector3(turned.X, turned.Y, turned.Z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color black => new(0f, 0f, 0f);
        public static Color white => new(1f, 1f, 1f);
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static float Min(params float[] values) => values.Min();
        public static float Max(params float[] values) => values.Max();
        public static float Abs(float f) => Math.Abs(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Clamp(float value, float min, float max) => Math.Max(min, Math.Min(max, value));
    }

    public static class Random
    {
        private static readonly System.Random Source = new();

        /// <summary>
        /// The maximum is never returned here, while Unity's float Range includes it.
        /// </summary>
        public static float Range(float min, float max) => min + (float)Source.NextDouble() * (max - min);
        public static int Range(int min, int max) => Source.Next(min, max);
    }

    /// <summary>Keys are pressed (this frame) and held by the host.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> Pressed = new();
        public static readonly HashSet<KeyCode> Held = new();

        public static bool GetKeyDown(KeyCode key) => Pressed.Contains(key);
        public static bool GetKey(KeyCode key) => Held.Contains(key) || Pressed.Contains(key);
    }

    public class Object
    {
        public virtual string name { get; set; }
        internal bool keepOnLoad;

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            // The clone keeps the original's name, where Unity appends "(Clone)", and Awake
            // reaches components in inactive children too, which Unity skips.
            GameObject clone = Copy(original, null);
            clone.transform.position = position;
            clone.transform.rotation = rotation;
            clone.SetActive(true);
            foreach (Component component in clone.GetComponentsInChildren<Component>(true))
            {
                GameObject.Send(component, "Awake");
            }
            return clone;
        }

        private static GameObject Copy(GameObject original, Transform parent)
        {
            GameObject clone = new(original.name) { layer = original.layer };
            clone.SetActive(original.activeSelf);
            clone.transform.parent = parent;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.rotation = original.transform.rotation;
            foreach (Component component in original.components.Where(c => c is not Transform))
            {
                // A shallow copy: lists and references are shared with the original, while Unity
                // duplicates serialized fields for the clone.
                var copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                clone.components.Add(copy);
            }
            foreach (Transform child in original.transform.children)
            {
                Copy(child.gameObject, clone.transform);
            }
            return clone;
        }

        public static void Destroy(GameObject obj)
        {
            // Destruction happens at once, children first, while Unity defers it to the end of the
            // frame; only GameObjects can be destroyed here.
            if (!GameObject.Scene.Contains(obj))
            {
                return;
            }
            foreach (Transform child in obj.transform.children.ToList())
            {
                Destroy(child.gameObject);
            }
            foreach (Component component in obj.components.ToList())
            {
                GameObject.Send(component, "OnDestroy");
            }
            obj.transform.parent = null;
            GameObject.Scene.Remove(obj);
        }

        public static void DontDestroyOnLoad(GameObject target) => target.keepOnLoad = true;

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Component =>
            GameObject.Scene.Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> Scene = new();
        internal readonly List<Component> components = new();
        public int layer;
        public bool activeSelf { get; private set; } = true;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            components.Add(new Transform { gameObject = this });
            Scene.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            // Awake runs at once even on an inactive object, where Unity waits until the object is
            // activated, and no OnEnable follows.
            T component = new() { gameObject = this };
            components.Add(component);
            Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return Array.Empty<T>();
            }
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }

        internal static void Send(Component component, string message) =>
            component.GetType()
                .GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)
                ?.Invoke(component, null);
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T GetComponentInParent<T>()
        {
            T found = GetComponent<T>();
            return found != null || transform.parent == null ? found : transform.parent.GetComponentInParent<T>();
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new();
        private Transform _parent;
        public Vector3 localPosition;
        public Quaternion rotation = Quaternion.identity;

        public Vector3 position
        {
            // Only positions add up here: the parent's rotation and scale are ignored, unlike in
            // Unity.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            set
            {
                Vector3 world = position;
                _parent?.children.Remove(this);
                _parent = value;
                _parent?.children.Add(this);
                position = world;
            }
        }

        public Vector3 up => rotation * Vector3.up;
    }

    /// <summary>
    /// This RectTransform is added beside the Transform, while in Unity a RectTransform replaces
    /// the Transform.
    /// </summary>
    public class RectTransform : Component
    {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta;

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            if (axis == Axis.Horizontal) sizeDelta.x = size;
            else sizeDelta.y = size;
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    /// <summary>An axis-aligned box of <see cref="size"/> around the transform's position plus <see cref="center"/>.</summary>
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = new(1f, 1f, 1f);

        private Vector3 Min => transform.position + center - size * 0.5f;
        private Vector3 Max => transform.position + center + size * 0.5f;

        public Vector3 ClosestPoint(Vector3 position) => new(
            Mathf.Clamp(position.x, Min.x, Max.x),
            Mathf.Clamp(position.y, Min.y, Max.y),
            Mathf.Clamp(position.z, Min.z, Max.z));

        internal bool Overlaps(Vector3 min, Vector3 max) =>
            Min.x <= max.x && Max.x >= min.x && Min.y <= max.y && Max.y >= min.y && Min.z <= max.z && Max.z >= min.z;
    }

    public static class Physics
    {
        /// <summary>
        /// orientation is ignored here, so every query box is axis-aligned, unlike in Unity.
        /// </summary>
        public static Collider[] OverlapBox(
            Vector3 center,
            Vector3 halfExtents,
            Quaternion orientation,
            int layerMask,
            QueryTriggerInteraction queryTriggerInteraction) =>
            Object.FindObjectsByType<Collider>(FindObjectsSortMode.None)
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                .Where(c => !c.isTrigger || queryTriggerInteraction != QueryTriggerInteraction.Ignore)
                .Where(c => c.Overlaps(center - halfExtents, center + halfExtents))
                .ToArray();
    }

    public class Font : Object
    {
    }

    /// <summary>Reads the plain placeholder bundle: one line an asset, "path: Component, Component".</summary>
    public class AssetBundle : Object
    {
        private readonly Dictionary<string, string[]> _assets = new();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            var bundle = new AssetBundle();
            using var reader = new StreamReader(stream);
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                string[] parts = line.Split(':');
                bundle._assets[parts[0].Trim()] = parts.Length > 1 ? parts[1].Split(',').Select(p => p.Trim()).ToArray() : Array.Empty<string>();
            }
            return bundle;
        }

        /// <summary>
        /// Each call builds a new inactive GameObject that also joins the scene list, while Unity
        /// returns the same asset on repeated loads and keeps assets out of scenes.
        /// </summary>
        public T LoadAsset<T>(string name) where T : Object
        {
            if (typeof(T) != typeof(GameObject) || !_assets.TryGetValue(name, out string[] componentNames))
            {
                return null;
            }
            var asset = new GameObject(Path.GetFileNameWithoutExtension(name));
            asset.SetActive(false);
            foreach (string componentName in componentNames)
            {
                var component = (Component)Activator.CreateInstance(typeof(AssetBundle).Assembly.GetType(componentName, true));
                component.gameObject = asset;
                asset.components.Add(component);
            }
            return asset as T;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>Destroys every root object of the old scene but those kept with DontDestroyOnLoad.</summary>
        public static void LoadScene(string sceneName)
        {
            // Objects are destroyed at once here, while Unity finishes loading a scene in the next
            // frame.
            foreach (GameObject root in GameObject.Scene.Where(go => go.transform.parent == null && !go.keepOnLoad).ToList())
            {
                Object.Destroy(root);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text;
        public TextAnchor alignment;
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent
        {
            private event Action Listeners;

            public void AddListener(Action call) => Listeners += call;
            public void Invoke() => Listeners?.Invoke();
        }

        public ButtonClickedEvent onClick { get; } = new();
    }
}
