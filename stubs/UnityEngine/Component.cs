// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: a part of a GameObject, with lookups forwarded to it.
using System;

namespace UnityEngine
{
    /// <summary>Base of everything attached to a GameObject.</summary>
    public class Component : Object
    {
        /// <summary>
        /// Component's name, tag and lookups forward to the owning GameObject. A component with no
        /// GameObject throws on most of them, though the name getter and transform give null.
        /// Behaviour.enabled calls Engine.EnabledChanged only on a real change.
        /// </summary>
        internal GameObject gameObjectField;

        public GameObject gameObject => gameObjectField;

        public Transform transform => gameObjectField?.transformComponent;

        public override string name
        {
            get => gameObjectField?.name;
            set => gameObjectField.name = value;
        }

        public string tag
        {
            get => gameObjectField.tag;
            set => gameObjectField.tag = value;
        }

        public bool CompareTag(string tag) => gameObjectField.CompareTag(tag);

        public T GetComponent<T>() => gameObjectField.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectField.GetComponent(type);
        public T[] GetComponents<T>() => gameObjectField.GetComponents<T>();
        public Component[] GetComponents(Type type) => gameObjectField.GetComponents(type);
        public T GetComponentInChildren<T>() => gameObjectField.GetComponentInChildren<T>();
        public T GetComponentInChildren<T>(bool includeInactive) => gameObjectField.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type) => gameObjectField.GetComponentInChildren(type);
        public T[] GetComponentsInChildren<T>() => gameObjectField.GetComponentsInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObjectField.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObjectField.GetComponentInParent<T>();
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField != value)
                {
                    enabledField = value;
                    Engine.EnabledChanged(this);
                }
            }
        }

        public bool isActiveAndEnabled => enabledField && gameObjectField != null && gameObjectField.activeInHierarchy;
    }
}
