using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Prints the screen as text: the scene, the open windows, each active text, each button that a click
    /// reaches, and each collider that a tap reaches with its screen position. Every group is in hierarchy
    /// order (roots in creation order, children in sibling order); paths are full, from the root.
    /// </summary>
    public static class ScreenPrinter
    {
        public static void Print(TextWriter output)
        {
            List<GameObject> objects = ActiveObjects();
            var lines = new List<string> { "== scene: " + SceneManager.GetActiveScene().name + " ==" };
            foreach (GameObject go in objects)
            {
                if (IsWindow(go))
                {
                    lines.Add("[window] " + PathOf(go));
                }
            }
            foreach (GameObject go in objects)
            {
                Text text = go.GetComponent<Text>();
                if (text != null && text.isActiveAndEnabled && !string.IsNullOrWhiteSpace(text.text))
                {
                    lines.Add(PathOf(go) + ": \"" + text.text.Replace("\r", "").Replace("\n", "\\n") + "\"");
                }
            }
            foreach (GameObject go in objects)
            {
                if (IsClickable(go))
                {
                    lines.Add("[button] " + PathOf(go));
                }
            }
            Camera camera = Camera.main;
            foreach (GameObject go in objects)
            {
                if (camera != null && TapPoint(go, camera, out Vector2 p))
                {
                    lines.Add("[tap] " + PathOf(go) + " @ " + Number(p.x) + " " + Number(p.y));
                }
            }
            output.WriteLine(string.Join("\n", lines));
            output.Flush();
        }

        /// <summary>The active objects of the scene (the persistent ones too) in hierarchy order.</summary>
        public static List<GameObject> ActiveObjects()
        {
            var result = new List<GameObject>();
            foreach (Transform t in Object.FindObjectsOfType<Transform>())
            {
                if (t.parent == null)
                {
                    AddTree(t, result);
                }
            }
            return result;
        }

        static void AddTree(Transform t, List<GameObject> into)
        {
            into.Add(t.gameObject);
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (child.gameObject.activeSelf)
                {
                    AddTree(child, into);
                }
            }
        }

        public static string PathOf(GameObject go)
        {
            string path = go.name;
            for (Transform t = go.transform.parent; t != null; t = t.parent)
            {
                path = t.name + "/" + path;
            }
            return path;
        }

        /// <summary>A window: a copy of a prefab, or an object with a ModalWindowBlocker, placed right under a tagged canvas.</summary>
        static bool IsWindow(GameObject go)
        {
            Transform parent = go.transform.parent;
            if (parent == null || !(parent.CompareTag("ModalCanvas") || parent.CompareTag("MainUICanvas")))
            {
                return false;
            }
            return go.name.EndsWith("(Clone)") || go.GetComponent<ModalWindowBlocker>() != null;
        }

        /// <summary>An active, interactable Button, or an enabled EventTrigger with a click entry.</summary>
        static bool IsClickable(GameObject go)
        {
            Button button = go.GetComponent<Button>();
            if (button != null && button.isActiveAndEnabled && button.IsInteractable())
            {
                return true;
            }
            EventTrigger trigger = go.GetComponent<EventTrigger>();
            return trigger != null && trigger.isActiveAndEnabled && trigger.triggers.Exists(e => e.eventID == EventTriggerType.PointerClick);
        }

        /// <summary>The screen point of an enabled 2D or 3D collider's centre, when it lies on the screen in front of the camera.</summary>
        static bool TapPoint(GameObject go, Camera camera, out Vector2 point)
        {
            point = default;
            Bounds? bounds = null;
            Collider2D c2 = go.GetComponent<Collider2D>();
            Collider c3 = go.GetComponent<Collider>();
            if (c2 != null && c2.enabled)
            {
                bounds = c2.bounds;
            }
            else if (c3 != null && c3.enabled)
            {
                bounds = c3.bounds;
            }
            if (bounds == null)
            {
                return false;
            }
            Vector3 s = camera.WorldToScreenPoint(bounds.Value.center);
            point = new Vector2(s.x, s.y);
            return s.z > 0f && s.x >= 0f && s.x <= Screen.width && s.y >= 0f && s.y <= Screen.height;
        }

        static string Number(float v) => Mathf.RoundToInt(v).ToString(CultureInfo.InvariantCulture);
    }
}
