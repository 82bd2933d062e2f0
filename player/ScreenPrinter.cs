using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// Prints the screen as text: the scene, the open windows, each active text, each button that a click
    /// reaches, each object a tutorial story makes shine, and each collider that a tap reaches with its screen
    /// position. Every group is in hierarchy order (roots in creation order, children in sibling order); paths are full, from the root.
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
                if (text != null && text.isActiveAndEnabled && !string.IsNullOrWhiteSpace(text.text) && CanvasShown(go))
                {
                    lines.Add(PathOf(go) + ": \"" + text.text.Replace("\r", "").Replace("\n", "\\n") + "\"");
                }
            }
            lines.AddRange(AlbumPictures(objects));
            foreach (GameObject go in objects)
            {
                if (IsClickable(go))
                {
                    lines.Add("[button] " + PathOf(go));
                }
            }
            foreach (GameObject go in objects)
            {
                // What shines: a tutorial story lights the object it asks the player to use.
                BlickAnimation shine = go.GetComponent<BlickAnimation>();
                if (shine != null && shine.isActiveAndEnabled)
                {
                    lines.Add("[shine] " + PathOf(go));
                }
            }
            Camera camera = Camera.main;
            CellGeneration board = Object.FindObjectOfType<CellGeneration>();
            if (camera != null && board != null && board.cellPack != null && board.cellPack.Count > 0)
            {
                // The board's frame on the screen and its grid: a cell's place in the picture is its slot there.
                Vector3 a = camera.WorldToScreenPoint(board.transform.position - board.transform.localScale / 2);
                Vector3 b = camera.WorldToScreenPoint(board.transform.position + board.transform.localScale / 2);
                lines.Add("[board] " + PathOf(board.gameObject) + " " + board.sizeX + "x" + board.sizeY + " @ " + Number(a.x) + " " + Number(a.y) + " - " + Number(b.x) + " " + Number(b.y));
                // The whole picture over the board: while the level opens, on ViewImageButton, and at the win.
                Animator picture = board.backgroundImage.GetComponent<Animator>();
                AnimatorStateInfo state = picture.GetCurrentAnimatorStateInfo(0);
                if (state.IsName("idle") || state.IsName("open") || state.IsName("BackgroundWinGame"))
                {
                    lines.Add("[picture] " + PathOf(picture.gameObject) + ": the whole image");
                }
            }
            foreach (GameObject go in objects)
            {
                // The star bar: how far the steps used have moved its pointer (stars are lost at 33% and 66%).
                StarsPanelScript stars = go.GetComponent<StarsPanelScript>();
                if (stars != null)
                {
                    lines.Add("[bar] " + PathOf(go) + " " + Number(stars.value * 100f) + "%");
                }
            }
            foreach (GameObject go in objects)
            {
                if (camera != null && TapPoint(go, camera, out Vector2 p))
                {
                    lines.Add("[tap] " + PathOf(go) + " @ " + Number(p.x) + " " + Number(p.y) + Cell(go));
                }
                else if (camera != null && board != null && go.GetComponent<CellOptions>() != null && OnScreen(camera.WorldToScreenPoint(go.transform.position)))
                {
                    // A cell that takes no tap (a jigsaw piece fixed in its place) still shows.
                    Vector3 c = camera.WorldToScreenPoint(go.transform.position);
                    lines.Add("[cell] " + PathOf(go) + " @ " + Number(c.x) + " " + Number(c.y) + Cell(go));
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

        /// <summary>A window: a copy of a prefab with contents (not a lone arrow or frame), or an object with a ModalWindowBlocker, placed right under a tagged canvas.</summary>
        static bool IsWindow(GameObject go)
        {
            Transform parent = go.transform.parent;
            if (parent == null || !(parent.CompareTag("ModalCanvas") || parent.CompareTag("MainUICanvas")))
            {
                return false;
            }
            return (go.name.EndsWith("(Clone)") && go.transform.childCount > 0) || go.GetComponent<ModalWindowBlocker>() != null;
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
            return OnScreen(s);
        }

        static bool OnScreen(Vector3 s) => s.z > 0f && s.x >= 0f && s.x <= Screen.width && s.y >= 0f && s.y <= Screen.height;

        /// <summary>
        /// What a display shows of a puzzle cell: the piece of the level's image that its picture holds
        /// (column,row of the board's grid, from the bottom left) and its turn in degrees; "empty" for the
        /// slide's hidden cell. Nothing for other objects.
        /// </summary>
        static string Cell(GameObject go)
        {
            CellGeneration board = Object.FindObjectOfType<CellGeneration>();
            if (board == null || go.GetComponent<CellOptions>() == null)
            {
                return "";
            }
            foreach (SpriteRenderer picture in go.GetComponentsInChildren<SpriteRenderer>())
            {
                Sprite s = picture.sprite;
                if (picture.enabled && s != null && s.texture == board.sourceTex)
                {
                    // The pivot is the centre of the piece's own tile, margins of a jigsaw piece aside.
                    Vector2 centre = s.rect.position + s.pivot;
                    int column = (int)(centre.x * board.sizeX / s.texture.width);
                    int row = (int)(centre.y * board.sizeY / s.texture.height);
                    // The hint (CoreTips) shines the picture.
                    string shine = picture.sharedMaterial != null && picture.sharedMaterial.HasProperty("_ShineLocation") ? " shine" : "";
                    return " piece " + column + "," + row + " turn " + Number((go.transform.rotation.eulerAngles.z % 360f + 360f) % 360f) + shine;
                }
            }
            return " empty";
        }

        /// <summary>False under a switched-off canvas, which draws nothing (the album hides far pictures so).</summary>
        static bool CanvasShown(GameObject go)
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                Canvas canvas = t.GetComponent<Canvas>();
                if (canvas != null && !canvas.enabled)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// What a display shows of the album's carousel: each shown picture from left to right, named by
        /// its level, with its kind and complexity badges; the front one (nearest, in the centre) is the
        /// current level.
        /// </summary>
        static IEnumerable<string> AlbumPictures(List<GameObject> objects)
        {
            var shown = objects.Select(go => go.GetComponent<ImageContainerScript>())
                .Where(item => item != null && item.LevelEntity != null && item.canvas.enabled)
                .OrderBy(item => item.transform.localPosition.x).ToList();
            float front = shown.Count > 0 ? shown.Min(item => item.transform.localPosition.z) : 0f;
            return shown.Select(item => "[picture] " + PathOf(item.gameObject) + ": \"" + item.LevelEntity.Display + "\" "
                + item.levelTypeImage.sprite?.name + " " + item.complexityTypeImage.sprite?.name
                + (item.transform.localPosition.z == front ? " (front)" : ""));
        }

        static string Number(float v) => Mathf.RoundToInt(v).ToString(CultureInfo.InvariantCulture);
    }
}
