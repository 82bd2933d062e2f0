// Stand-in for UnityEngine.GameObject: components, active state, tags, layers and the scene-wide Find queries.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>An object of the scene (or of a prefab asset): a Transform plus components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Transform transformComponent;
        internal bool activeSelfField = true;
        /// <summary>True for objects made by Engine.CreatePrefab: not in the scene, no messages.</summary>
        internal bool isAsset;
        internal bool dontDestroyOnLoad;
        string tagValue = "Untagged";
        /// <summary>
        /// Any int is accepted here, unlike Unity, which rejects layers outside 0 to 31.
        /// </summary>
        public int layer;

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, false)
        {
        }

        public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
        {
            foreach (Type t in components)
            {
                if (t != typeof(Transform) && t != typeof(RectTransform))
                {
                    AddComponent(t);
                }
            }
        }

        internal GameObject(string name, bool rectTransform)
        {
            this.name = name;
            Transform tr = rectTransform ? new RectTransform() : new Transform();
            tr.gameObjectField = this;
            transformComponent = tr;
            components.Add(tr);
            Engine.RegisterObject(this);
        }

        public GameObject gameObject => this;

        public Transform transform => transformComponent;

        public bool activeSelf => activeSelfField;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transformComponent; t != null; t = t.parentField)
                {
                    if (!t.gameObjectField.activeSelfField)
                    {
                        return false;
                    }
                }
                return true;
            }
        }

        public string tag
        {
            get => tagValue;
            // Any tag name is accepted here, unlike Unity, which throws for a tag that is not
            // defined in the project.
            set => tagValue = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        public bool CompareTag(string tag) => tagValue == tag;

        public void SetActive(bool value)
        {
            if (activeSelfField == value)
            {
                return;
            }
            bool before = activeInHierarchy;
            activeSelfField = value;
            if (before != activeInHierarchy)
            {
                Engine.ActiveChanged(this, !before);
            }
        }

        // ---- Components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return transformComponent;
            }
            if (componentType == typeof(RectTransform))
            {
                return transformComponent as RectTransform ?? Transform.UpgradeToRect(this);
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                {
                    if (req != null && GetComponent(req) == null)
                    {
                        AddComponent(req);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.gameObjectField = this;
            components.Add(c);
            Engine.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>() => ToArray<T>(Collect(typeof(T), false, false, true));

        public Component[] GetComponents(Type type) => Collect(type, false, false, true).ToArray();

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            List<Component> list = Collect(type, true, includeInactive, false);
            return list.Count > 0 ? list[0] : null;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive) => ToArray<T>(Collect(typeof(T), true, includeInactive, true));

        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => Collect(type, true, includeInactive, true).ToArray();

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transformComponent; t != null; t = t.parentField)
            {
                Component c = t.gameObjectField.GetComponent(type);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>Components of the type on this object (and, with children, its subtree in depth-first order).</summary>
        internal List<Component> Collect(Type type, bool children, bool includeInactive, bool all)
        {
            var result = new List<Component>();
            CollectInto(result, type, children, includeInactive, all, true);
            return result;
        }

        void CollectInto(List<Component> result, Type type, bool children, bool includeInactive, bool all, bool self)
        {
            if (children && !includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in components)
            {
                if (!c.destroyed && type.IsInstanceOfType(c))
                {
                    result.Add(c);
                    if (!all)
                    {
                        return;
                    }
                }
            }
            if (!children)
            {
                return;
            }
            foreach (Transform child in transformComponent.children)
            {
                child.gameObjectField.CollectInto(result, type, true, includeInactive, all, false);
                if (!all && result.Count > 0)
                {
                    return;
                }
            }
        }

        static T[] ToArray<T>(List<Component> list)
        {
            var arr = new T[list.Count];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = (T)(object)list[i];
            }
            return arr;
        }

        // ---- Scene queries ----
        public static GameObject FindGameObjectWithTag(string tag)
        {
            // A tag that is not defined just finds nothing in this stub, while Unity throws for
            // it.
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.tagValue == tag && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        /// <summary>Finds an active object by name or by a path of names separated by '/' (a leading '/' means from a root).</summary>
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            bool absolute = name[0] == '/';
            string[] parts = name.Trim('/').Split('/');
            foreach (GameObject go in Engine.SceneObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy)
                {
                    continue;
                }
                Transform t = go.transformComponent;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.parentField;
                    match = t != null && t.gameObjectField.name == parts[i];
                }
                if (match && (!absolute || t.parentField == null))
                {
                    return go;
                }
            }
            return null;
        }
    }
}
