// Stand-in for UnityEngine.SceneManagement: scenes are builders that player/ registers by name; a load happens at the end of the frame.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    /// <summary>A loaded scene: its name, build index and root objects.</summary>
    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }

        public int buildIndex { get; }

        public bool isLoaded => name != null && SceneManager.GetActiveScene().name == name;

        public GameObject[] GetRootGameObjects()
        {
            var roots = new List<GameObject>();
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.transformComponent.parentField == null && !go.dontDestroyOnLoad)
                {
                    roots.Add(go);
                }
            }
            return roots.ToArray();
        }
    }

    /// <summary>Loads scenes; a scene is the objects that its registered builder makes.</summary>
    public static class SceneManager
    {
        static readonly List<(string name, Action build)> registered = new List<(string, Action)>();
        static readonly List<(int index, AsyncOperation op)> pending = new List<(int, AsyncOperation)>();
        static Scene active;

        /// <summary>Raised when a load has built its scene (its Awake calls done, Start still to come), the scene then active.</summary>
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Stand-in only: registers the builder of a scene; the build index is the registration order.</summary>
        public static void RegisterScene(string name, Action build)
        {
            int i = registered.FindIndex(s => s.name == name);
            if (i >= 0)
            {
                registered[i] = (name, build);
            }
            else
            {
                registered.Add((name, build));
            }
        }

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => Queue(IndexOf(sceneName));

        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(IndexOf(sceneName));

        static int IndexOf(string name)
        {
            int i = registered.FindIndex(s => s.name == name);
            if (i < 0)
            {
                throw new ArgumentException("Scene '" + name + "' is not registered (SceneManager.RegisterScene) in the stand-in engine.");
            }
            return i;
        }

        static AsyncOperation Queue(int index)
        {
            var op = new AsyncOperation { progress = 0.9f };
            pending.Add((index, op));
            return op;
        }

        /// <summary>End of frame: performs the queued loads (one whose allowSceneActivation is false waits).</summary>
        internal static void ProcessLoads()
        {
            while (pending.Count > 0 && pending[0].op.allowSceneActivation)
            {
                (int index, AsyncOperation op) = pending[0];
                pending.RemoveAt(0);
                Engine.UnloadScene();
                (string name, Action build) = registered[index];
                active = new Scene(name, index);
                Engine.BuildDeferred(build);
                sceneLoaded?.Invoke(active, LoadSceneMode.Single);
                op.Complete();
            }
        }

        internal static void Reset()
        {
            registered.Clear();
            pending.Clear();
            active = default;
            sceneLoaded = null;
        }
    }
}
