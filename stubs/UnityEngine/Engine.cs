// Stand-in-only: the engine's player loop. Runs frames (messages, coroutines, destroys, scene loads), builds prefabs and resets everything.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>Drives the stand-in engine: one Frame() is 1/30 s of game time.</summary>
    public static class Engine
    {
        /// <summary>
        /// Frame runs one player-loop pass over a snapshot of live scripts taken before Start, so
        /// scripts created or enabled mid-frame wait for the next Frame. Destroys queued by
        /// ScheduleDestroy run at the end of Frame, before scene loads. BuildDeferred holds back
        /// Awake and OnEnable while a builder runs, and CreatePrefab keeps the objects it builds
        /// out of the scene. Reset clears all of this state and re-runs static initializers.
        /// </summary>
        static bool initialized;
        /// <summary>Every GameObject in the scene (not assets), in creation order.</summary>
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        static List<GameObject> deferred = new List<GameObject>();
        static int prefabDepth;
        static int deferDepth;
        static int focusChange;

        /// <summary>E2 and others: called once a frame after Update (before coroutines resume), on the main thread.</summary>
        internal static event Action Ticked;

        /// <summary>E2 and others: called by Reset() to clear the stand-in's own static state.</summary>
        internal static event Action Resetting;

        static Engine()
        {
            EnsureInit();
        }

        /// <summary>At first use: scripts never read the process's standard input.</summary>
        internal static void EnsureInit()
        {
            if (!initialized)
            {
                initialized = true;
                Console.SetIn(TextReader.Null);
            }
        }

        // ---- Public stand-in API ----

        /// <summary>Runs one frame: Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame, destroys, scene loads.</summary>
        public static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();
            SendFocus();
            List<MonoBehaviour> live = LiveBehaviours();
            foreach (MonoBehaviour b in live)
            {
                if (!b.started && IsLive(b))
                {
                    b.started = true;
                    Messages.Call(b, Messages.For(b).Start);
                }
            }
            // Mouse messages go out before FixedUpdate here, whereas Unity sends OnMouse events
            // after the physics step.
            Input.SendMouseMessages();
            foreach (MonoBehaviour b in live)
            {
                if (b.started && IsLive(b))
                {
                    // FixedUpdate runs exactly once per Frame, whatever the elapsed time; Unity
                    // runs it once per fixed timestep, zero or several times a frame.
                    Messages.Call(b, Messages.For(b).FixedUpdate);
                }
            }
            Coroutines.Resume(Coroutines.Phase.Fixed);
            foreach (MonoBehaviour b in live)
            {
                if (b.started && IsLive(b))
                {
                    Messages.Call(b, Messages.For(b).Update);
                }
            }
            Ticked?.Invoke();
            Coroutines.Resume(Coroutines.Phase.Normal);
            foreach (MonoBehaviour b in live)
            {
                if (b.started && IsLive(b))
                {
                    Messages.Call(b, Messages.For(b).LateUpdate);
                }
            }
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            ProcessDestroys();
            SceneManager.ProcessLoads();
        }

        /// <summary>Destroys everything, clears the scene and prefab registries, time, input, PlayerPrefs cache and coroutines,
        /// and re-runs the static initializers of the assemblies "Game" and "Plugins".</summary>
        public static void Reset()
        {
            // Objects are only flagged destroyed: Reset sends no OnDisable or OnDestroy.
            foreach (GameObject go in objects)
            {
                MarkDestroyed(go);
            }
            objects.Clear();
            destroyQueue.Clear();
            deferred = new List<GameObject>();
            prefabDepth = 0;
            deferDepth = 0;
            focusChange = 0;
            Coroutines.Clear();
            SceneManager.Reset();
            Resources.Reset();
            Time.Reset();
            Input.Reset();
            Application.Reset();
            Resetting?.Invoke();
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                string n = asm.GetName().Name;
                if (n == "Game" || n == "Plugins")
                {
                    ResetStatics(asm);
                }
            }
        }

        /// <summary>Builds a prefab: the objects made during build are assets (not in the scene, no messages, not found by Find).</summary>
        public static GameObject CreatePrefab(Func<GameObject> build)
        {
            prefabDepth++;
            try
            {
                return build();
            }
            finally
            {
                prefabDepth--;
            }
        }

        // ---- Statics ----

        static void ResetStatics(Assembly asm)
        {
            Type[] types;
            try
            {
                types = asm.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                types = Array.FindAll(e.Types, t => t != null);
            }
            // closed generic bases (class Foo : Singleton<Foo>) hold statics of their own
            var all = new List<Type>();
            foreach (Type type in types)
            {
                if (type.IsGenericTypeDefinition || type.IsDefined(typeof(CompilerGeneratedAttribute), false))
                {
                    continue;
                }
                all.Add(type);
                for (Type b = type.BaseType; b != null && b.Assembly == asm; b = b.BaseType)
                {
                    if (b.IsConstructedGenericType && !b.ContainsGenericParameters && !all.Contains(b))
                    {
                        all.Add(b);
                    }
                }
            }
            const BindingFlags flags = BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type type in all)
            {
                // Forces the runtime's own one-time run of the initializer now, so it cannot fire
                // later on first access and overwrite the state set up below.
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
                foreach (FieldInfo f in type.GetFields(flags))
                {
                    if (f.IsLiteral || f.IsInitOnly)
                    {
                        continue;
                    }
                    try
                    {
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                    }
                    catch (Exception)
                    {
                        // a field the runtime does not let us write keeps its value; the initializer below sets it anyway
                    }
                }
                ConstructorInfo init = type.TypeInitializer;
                if (init == null)
                {
                    continue;
                }
                try
                {
                    RerunInitializer(init)();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>A call of a static constructor as a plain method (reflection's Invoke runs it only once per process).</summary>
        static Action RerunInitializer(ConstructorInfo init)
        {
            var method = new DynamicMethod("rerun_cctor", typeof(void), Type.EmptyTypes, init.DeclaringType.Module, true);
            ILGenerator il = method.GetILGenerator();
            il.Emit(OpCodes.Call, init);
            il.Emit(OpCodes.Ret);
            return (Action)method.CreateDelegate(typeof(Action));
        }

        // ---- Scene registry ----

        internal static void RegisterObject(GameObject go)
        {
            if (prefabDepth > 0)
            {
                go.isAsset = true;
                return;
            }
            objects.Add(go);
            if (deferDepth > 0)
            {
                deferred.Add(go);
            }
        }

        internal static List<GameObject> SceneObjects() => objects;

        internal static IEnumerable<Object> FindObjects(Type type, bool firstOnly)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.components.ToArray())
                {
                    if (!c.destroyed && type.IsInstanceOfType(c))
                    {
                        yield return c;
                        if (firstOnly)
                        {
                            yield break;
                        }
                    }
                }
            }
        }

        // ---- Lifecycle ----

        static bool IsLive(MonoBehaviour b) => b.enableCalled && b.enabledField && !b.destroyed;

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy)
                {
                    continue;
                }
                foreach (Component c in go.components)
                {
                    if (c is MonoBehaviour b && IsLive(b))
                    {
                        list.Add(b);
                    }
                }
            }
            return list;
        }

        /// <summary>Awake (once) and OnEnable for a script whose object is active in the scene.</summary>
        static void Activate(MonoBehaviour b)
        {
            if (b.destroyed || b.gameObjectField.isAsset)
            {
                return;
            }
            if (!b.awoken)
            {
                // Inside BuildDeferred, Awake waits until the outermost build ends, so a clone's
                // scripts all see the finished hierarchy.
                if (deferDepth > 0)
                {
                    return;
                }
                b.awoken = true;
                Messages.Call(b, Messages.For(b).Awake);
            }
            if (b.enabledField && !b.enableCalled && !b.destroyed && b.gameObjectField.activeInHierarchy)
            {
                b.enableCalled = true;
                Messages.Call(b, Messages.For(b).OnEnable);
            }
        }

        static void Deactivate(MonoBehaviour b)
        {
            if (b.enableCalled)
            {
                b.enableCalled = false;
                Messages.Call(b, Messages.For(b).OnDisable);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            GameObject go = c.gameObjectField;
            if (go.isAsset || !(c is MonoBehaviour b))
            {
                return;
            }
            if (deferDepth > 0 && !deferred.Contains(go))
            {
                deferred.Add(go);
            }
            if (go.activeInHierarchy)
            {
                Activate(b);
            }
        }

        /// <summary>An object's activeInHierarchy turned on or off: its subtree's scripts are activated or deactivated.</summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset)
            {
                return;
            }
            if (deferDepth > 0 && !deferred.Contains(go))
            {
                deferred.Add(go);
            }
            ApplyActive(go, nowActive);
        }

        static void ApplyActive(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b)
                {
                    if (nowActive)
                    {
                        Activate(b);
                    }
                    else
                    {
                        Deactivate(b);
                        Coroutines.StopAll(b);
                    }
                }
            }
            foreach (Transform child in go.transformComponent.children.ToArray())
            {
                if (child.gameObjectField.activeSelfField)
                {
                    ApplyActive(child.gameObjectField, nowActive);
                }
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            if (!(behaviour is MonoBehaviour b) || b.gameObjectField == null || b.gameObjectField.isAsset || !b.awoken
                || !b.gameObjectField.activeInHierarchy)
            {
                return;
            }
            if (b.enabledField)
            {
                Activate(b);
            }
            else
            {
                Deactivate(b);
            }
        }

        internal static void ParentChanged(Transform t, bool wasActive)
        {
            bool now = t.gameObjectField.activeInHierarchy;
            if (now != wasActive)
            {
                ActiveChanged(t.gameObjectField, now);
            }
        }

        /// <summary>Runs a builder (scene or clone) with messages held back, then Awake/OnEnable in creation order.</summary>
        internal static void BuildDeferred(Action build)
        {
            deferDepth++;
            try
            {
                build();
            }
            finally
            {
                deferDepth--;
            }
            if (deferDepth > 0)
            {
                return;
            }
            // Swapped out before activating, so a BuildDeferred started from an Awake (an
            // Instantiate, say) fills a fresh list instead of the one being walked.
            List<GameObject> created = deferred;
            deferred = new List<GameObject>();
            foreach (GameObject go in created)
            {
                if (!go.destroyed && !go.isAsset && go.activeInHierarchy)
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour b)
                        {
                            Activate(b);
                        }
                    }
                }
            }
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float delay) => destroyQueue.Add((obj, Time.timeD + delay));

        static void ProcessDestroys()
        {
            // Up to 16 passes: a zero-delay Destroy issued from an OnDestroy in one pass is
            // handled in the next, and anything still due after 16 waits for the next Frame.
            for (int round = 0; round < 16 && destroyQueue.Count > 0; round++)
            {
                var due = destroyQueue.FindAll(e => e.at <= Time.timeD + 1e-6);
                if (due.Count == 0)
                {
                    return;
                }
                destroyQueue.RemoveAll(e => e.at <= Time.timeD + 1e-6);
                foreach (var e in due)
                {
                    DestroyNow(e.obj);
                }
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.destroyed)
            {
                return;
            }
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyGameObject(GameObject root)
        {
            var all = new List<GameObject>();
            Subtree(root, all);
            // Two passes, so every script in the subtree gets OnDisable before any gets OnDestroy.
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b)
                    {
                        Deactivate(b);
                    }
                }
            }
            foreach (GameObject go in all)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour b && !b.destroyed)
                    {
                        if (b.awoken && !go.isAsset)
                        {
                            Messages.Call(b, Messages.For(b).OnDestroy);
                        }
                        Coroutines.StopAll(b);
                    }
                }
            }
            Transform t = root.transformComponent;
            t.parentField?.children.Remove(t);
            t.parentField = null;
            foreach (GameObject go in all)
            {
                MarkDestroyed(go);
            }
            objects.RemoveAll(g => g.destroyed);
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                Deactivate(b);
                if (b.awoken && !b.gameObjectField.isAsset)
                {
                    Messages.Call(b, Messages.For(b).OnDestroy);
                }
                Coroutines.StopAll(b);
            }
            c.gameObjectField.components.Remove(c);
            c.destroyed = true;
        }

        static void MarkDestroyed(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components)
            {
                c.destroyed = true;
            }
        }

        internal static void Subtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.transformComponent.children)
            {
                Subtree(child.gameObjectField, into);
            }
        }

        /// <summary>Destroys every root of the scene that is not kept by DontDestroyOnLoad (scene change).</summary>
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
            {
                // Only roots are checked; children go with their root, whatever their own
                // dontDestroyOnLoad flag.
                if (!go.destroyed && go.transformComponent.parentField == null && !go.dontDestroyOnLoad)
                {
                    DestroyGameObject(go);
                }
            }
        }

        // ---- Application focus (leaving the app for a browser and coming back) ----

        /// <summary>The app loses focus at the end of this frame and gets it back in the next one.</summary>
        internal static void LeaveAndReturn() => focusChange = 2;

        static void SendFocus()
        {
            if (focusChange == 0)
            {
                return;
            }
            // After LeaveAndReturn sets 2, the next Frame sends focus false (pause true) and drops
            // to 1; the Frame after sends focus true (pause false) and stops at 0.
            bool focus = focusChange == 1;
            focusChange--;
            foreach (MonoBehaviour b in LiveBehaviours())
            {
                MessageTable t = Messages.For(b);
                Messages.Call(b, t.OnApplicationFocus, focus);
                Messages.Call(b, t.OnApplicationPause, !focus);
            }
        }
    }
}
