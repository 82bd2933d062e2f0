using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Small helpers for the scene and prefab builders: they make only the objects, names, tags,
    /// components and references that the game's scripts read. Nothing here is drawn.
    /// </summary>
    public static class Build
    {
        /// <summary>A plain object, optionally under a parent and with a tag.</summary>
        public static GameObject Go(string name, Transform parent = null, string tag = null)
        {
            var go = new GameObject(name);
            if (parent != null)
            {
                go.transform.SetParent(parent, false);
            }
            if (tag != null)
            {
                go.tag = tag;
            }
            return go;
        }

        /// <summary>A UI object: it has a RectTransform.</summary>
        public static GameObject Ui(string name, Transform parent = null, string tag = null)
        {
            GameObject go = Go(name, parent, tag);
            go.AddComponent<RectTransform>();
            return go;
        }

        /// <summary>A UI object holding a script, returned.</summary>
        public static T Ui<T>(string name, Transform parent = null, string tag = null) where T : Component
        {
            return Ui(name, parent, tag).AddComponent<T>();
        }

        /// <summary>A screen-space canvas.</summary>
        public static Canvas Canvas(string name, Transform parent = null, string tag = null)
        {
            return Ui<Canvas>(name, parent, tag);
        }

        public static Text Text(string name, Transform parent, string text = "")
        {
            Text t = Ui<Text>(name, parent);
            t.text = text;
            return t;
        }

        public static Image Image(string name, Transform parent)
        {
            return Ui<Image>(name, parent);
        }

        /// <summary>A button with an Image, a child "Text" label, and an optional click handler.</summary>
        public static Button Button(string name, Transform parent, UnityAction onClick = null, string label = null)
        {
            GameObject go = Ui(name, parent);
            go.AddComponent<Image>();
            Button b = go.AddComponent<Button>();
            if (label != null)
            {
                Text(nameof(Text), go.transform, label);
            }
            if (onClick != null)
            {
                b.onClick.AddListener(onClick);
            }
            return b;
        }

        /// <summary>An Animator whose controller has clips of the given names and lengths in seconds.</summary>
        public static Animator Animator(GameObject go, params (string name, float length)[] clips)
        {
            Animator animator = go.GetComponent<Animator>() ?? go.AddComponent<Animator>();
            var controller = new RuntimeAnimatorController();
            var list = new AnimationClip[clips.Length];
            for (int i = 0; i < clips.Length; i++)
            {
                list[i] = new AnimationClip { name = clips[i].name, length = clips[i].length };
            }
            controller.animationClips = list;
            animator.runtimeAnimatorController = controller;
            return animator;
        }

        /// <summary>The window animator of the modal prefabs: "Modal Popup" and "Modal Close".</summary>
        public static Animator ModalAnimator(GameObject go)
        {
            return Animator(go, ("Modal Popup", 0.3f), ("Modal Close", 0.3f));
        }

        /// <summary>A blank sprite named after its role (missing art).</summary>
        public static Sprite Sprite(string name)
        {
            var sprite = Resources.Load<Sprite>("Images/" + name);
            return sprite;
        }

        /// <summary>Sprites for an array field, blank placeholders.</summary>
        public static Sprite[] Sprites(string name, int count)
        {
            var sprites = new Sprite[count];
            for (int i = 0; i < count; i++)
            {
                sprites[i] = Sprite(name + i);
            }
            return sprites;
        }

        /// <summary>
        /// A listener that survives Instantiate with an argument: target.method(argument) called through a
        /// PersistentCall on host (an object of the prefab). argument: none, an engine object, an int or a bool.
        /// A method group on a component of the prefab (window.CloseWindow) needs none of this.
        /// </summary>
        public static UnityAction Call(GameObject host, UnityEngine.Object target, string method, object argument = null)
        {
            var call = host.AddComponent<PersistentCall>();
            call.target = target;
            call.method = method;
            switch (argument)
            {
                case null:
                    call.argument = PersistentCall.Argument.None;
                    break;
                case UnityEngine.Object o:
                    call.argument = PersistentCall.Argument.Object;
                    call.objectArgument = o;
                    break;
                case int i:
                    call.argument = PersistentCall.Argument.Int;
                    call.intArgument = i;
                    break;
                case bool b:
                    call.argument = PersistentCall.Argument.Bool;
                    call.boolArgument = b;
                    break;
                default:
                    throw new ArgumentException("PersistentCall argument of type " + argument.GetType().Name);
            }
            return call.Invoke;
        }

        /// <summary>An EventTrigger on go whose pointer click calls a method group of a component (or a Build.Call).</summary>
        public static EventTrigger ClickTrigger(GameObject go, UnityAction onClick)
        {
            EventTrigger trigger = go.GetComponent<EventTrigger>() ?? go.AddComponent<EventTrigger>();
            var call = onClick.Target as PersistentCall;
            if (call == null)
            {
                call = go.AddComponent<PersistentCall>();
                call.target = (UnityEngine.Object)onClick.Target;
                call.method = onClick.Method.Name;
            }
            var entry = new EventTrigger.Entry { eventID = EventTriggerType.PointerClick };
            entry.callback.AddListener(call.Invoke);
            trigger.triggers.Add(entry);
            return trigger;
        }
    }
}
