// Stand-in for UnityEngine.Resources: a GameObject path gives the prefab that player/ registered (Resources.RegisterPrefab);
// other assets (Sprite, Texture2D, AudioClip, Material...) come back as blank placeholders named after their path.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>An asynchronous Resources.LoadAsync; here already done.</summary>
    public class ResourceRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }

    /// <summary>Loads assets by path.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(string, Type), Object> placeholders = new Dictionary<(string, Type), Object>();

        /// <summary>Asset type of an untyped Load by the folder it names (the game's Resources layout).</summary>
        static readonly (string folder, string type)[] folderTypes =
        {
            ("Sound/", "UnityEngine.AudioClip"),
            ("Material/", "UnityEngine.Material"),
            ("Images/", "UnityEngine.Texture2D")
        };

        /// <summary>Stand-in only: the builder of the prefab at a path; it is built once (Engine.CreatePrefab) on first load.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabBuilders[path] = build;
            prefabs.Remove(path);
        }

        public static Object Load(string path)
        {
            GameObject prefab = Prefab(path);
            if (prefab != null)
            {
                return prefab;
            }
            foreach ((string folder, string type) in folderTypes)
            {
                if (path.StartsWith(folder, StringComparison.Ordinal))
                {
                    return Placeholder(path, typeof(Object).Assembly.GetType(type));
                }
            }
            // Logs a warning before returning null, while Unity's Resources.Load returns null
            // silently when nothing is at the path.
            Debug.LogWarning("Resources.Load: nothing registered at '" + path + "'");
            return null;
        }

        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                GameObject prefab = Prefab(path);
                if (prefab == null)
                {
                    Debug.LogWarning("Resources.Load: no prefab registered at '" + path + "'");
                    return null;
                }
                return systemTypeInstance == typeof(GameObject) ? prefab : prefab.GetComponent(systemTypeInstance);
            }
            // Any other type gets a placeholder for any path, even one with no asset, where Unity
            // returns null.
            return systemTypeInstance == typeof(Object) ? Load(path) : Placeholder(path, systemTypeInstance);
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            // The request is done as soon as this returns, while Unity's finishes on a later
            // frame.
            var request = new ResourceRequest { asset = Load<T>(path) };
            request.Complete();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Frees nothing and is already complete on return, unlike Unity, which unloads
            // unreferenced assets over later frames.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }

        static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject prefab))
            {
                return prefab;
            }
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build))
            {
                return null;
            }
            prefab = Engine.CreatePrefab(build);
            prefabs[path] = prefab;
            return prefab;
        }

        /// <summary>A blank asset of the type (made through its internal parameterless constructor), one per path and type.</summary>
        static Object Placeholder(string path, Type type)
        {
            if (placeholders.TryGetValue((path, type), out Object asset))
            {
                return asset;
            }
            try
            {
                asset = (Object)Activator.CreateInstance(type, true);
            }
            catch (Exception e) when (e is MissingMethodException || e is MemberAccessException)
            {
                Debug.LogError("Resources.Load: cannot make a placeholder " + type.Name + " for '" + path + "'");
                return null;
            }
            asset.name = path.Substring(path.LastIndexOf('/') + 1);
            placeholders[(path, type)] = asset;
            return asset;
        }

        internal static void Reset()
        {
            foreach (GameObject prefab in prefabs.Values)
            {
                Engine.DestroyNow(prefab);
            }
            prefabBuilders.Clear();
            prefabs.Clear();
            placeholders.Clear();
        }
    }
}
