// Stand-in for Unity and Addressables: game objects, and blank assets named by their paths.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
    }

    public class Component : Object
    {
        public GameObject gameObject;
    }

    public class MonoBehaviour : Component { }

    public class Renderer : Component { }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        /// <summary>
        /// Only the new parent's list grows: unlike Unity, no link back to the parent is kept and
        /// an old parent keeps the child.
        /// </summary>
        public void SetParent(Transform parent) => parent.children.Add(this);
    }

    public class GameObject : Object
    {
        private readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { name = name, gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => components.OfType<T>()
            .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive))).ToArray();
    }

    public class Material : Object
    {
        public Shader shader;
    }

    public class Shader : Object { }

    public class Sprite : Object { }

    public class Mesh : Object { }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new()
        {
            T instance = new T();
            typeof(T).GetMethod("Awake", BindingFlags.NonPublic | BindingFlags.Instance)?.Invoke(instance, null);
            return instance;
        }
    }

    public class AssetBundle
    {
        private readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static AssetBundle LoadFromStream(Stream stream)
        {
            AssetBundle bundle = new AssetBundle();
            foreach (string path in new StreamReader(stream).ReadToEnd().Split('\n'))
                bundle.assets[path] = null;
            return bundle;
        }

        public T LoadAsset<T>(string name) where T : Object, new() =>
            assets.TryGetValue(name, out Object asset) ? (T)(assets[name] = asset ?? new T { name = name }) : null;
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Only Off and On exist here, while Unity's enum also has TwoSided and ShadowsOnly.
    /// </summary>
    public enum ShadowCastingMode
    {
        Off,
        On
    }
}

namespace UnityEngine.AddressableAssets
{
    // The handle is the loaded asset itself.
    public static class Addressables
    {
        public static T LoadAssetAsync<T>(object key) where T : Object, new() => new T { name = key.ToString() };

        public static T WaitForCompletion<T>(this T asset) where T : Object => asset;
    }
}
