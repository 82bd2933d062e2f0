// Stand-in for UnityEngine.Input on a phone: one finger seen both as a touch and as mouse button 0, the scroll axis and the back key
// (Escape). Stand-in only: SimulateTap/Drag/Scroll/Key queue gestures that play over the following Engine.Frame() calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    /// <summary>One finger on the screen during a frame.</summary>
    public struct Touch
    {
        public int fingerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 deltaPosition { get; set; }

        public TouchPhase phase { get; set; }
    }

    /// <summary>The input state of the current frame.</summary>
    public static class Input
    {
        /// <summary>What the player's finger, wheel and keys do in one frame.</summary>
        sealed class FrameInput
        {
            internal Touch? touch;
            internal bool press;
            internal bool release;
            internal float scroll;
            internal KeyCode key;
        }

        static readonly Queue<FrameInput> queue = new Queue<FrameInput>();
        static FrameInput current = new FrameInput();
        static Vector2 pointer;
        static bool held;

        public static int touchCount => current.touch.HasValue ? 1 : 0;

        public static Touch[] touches => current.touch.HasValue ? new[] { current.touch.Value } : new Touch[0];

        public static Touch GetTouch(int index)
        {
            if (index != 0 || !current.touch.HasValue)
            {
                throw new ArgumentException("Index out of bounds.");
            }
            return current.touch.Value;
        }

        public static Vector3 mousePosition => new Vector3(pointer.x, pointer.y, 0f);

        public static bool GetMouseButton(int button) => button == 0 && held;

        public static bool GetMouseButtonDown(int button) => button == 0 && current.press;

        public static bool GetMouseButtonUp(int button) => button == 0 && current.release;

        public static float GetAxis(string axisName)
        {
            if (axisName == "Mouse ScrollWheel")
            {
                return current.scroll;
            }
            throw new ArgumentException("Input Axis " + axisName + " is not setup.");
        }

        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && current.key == key;


        // ---- Stand-in only: simulated gestures ----

        /// <summary>A tap: touch Began and mouse down in the first frame, touch Ended and mouse up in the second.</summary>
        public static void SimulateTap(Vector2 screen)
        {
            queue.Enqueue(new FrameInput { touch = MakeTouch(screen, Vector2.zero, TouchPhase.Began), press = true });
            queue.Enqueue(new FrameInput { touch = MakeTouch(screen, Vector2.zero, TouchPhase.Ended), release = true });
        }

        /// <summary>A drag: Began at from, Moved over six frames to each point of the path in turn, Ended at the last.</summary>
        public static void SimulateDrag(Vector2 from, params Vector2[] path)
        {
            const int steps = 6;
            queue.Enqueue(new FrameInput { touch = MakeTouch(from, Vector2.zero, TouchPhase.Began), press = true });
            Vector2 last = from;
            foreach (Vector2 to in path)
            {
                Vector2 start = last;
                for (int i = 1; i <= steps; i++)
                {
                    Vector2 p = Vector2.Lerp(start, to, (float)i / steps);
                    queue.Enqueue(new FrameInput { touch = MakeTouch(p, p - last, TouchPhase.Moved) });
                    last = p;
                }
            }
            queue.Enqueue(new FrameInput { touch = MakeTouch(last, Vector2.zero, TouchPhase.Ended), release = true });
        }

        /// <summary>One frame in which GetAxis("Mouse ScrollWheel") is d.</summary>
        public static void SimulateScroll(float d) => queue.Enqueue(new FrameInput { scroll = d });

        /// <summary>One frame in which GetKeyDown(k) is true (GetKeyUp in the next).</summary>
        public static void SimulateKey(KeyCode k) => queue.Enqueue(new FrameInput { key = k });

        static Touch MakeTouch(Vector2 p, Vector2 delta, TouchPhase phase) =>
            new Touch { fingerId = 0, position = p, deltaPosition = delta, phase = phase };

        // ---- Engine side ----

        internal static void BeginFrame()
        {
            current = queue.Count > 0 ? queue.Dequeue() : new FrameInput();
            if (current.touch.HasValue)
            {
                pointer = current.touch.Value.position;
            }
            if (current.press)
            {
                held = true;
            }
            if (current.release)
            {
                held = false;
            }
        }

        /// <summary>OnMouseDown to the scripts on the topmost collider under a press, seen through the main camera
        /// (3D by ray, 2D by point; the nearer to the camera wins).</summary>
        internal static void SendMouseMessages()
        {
            Camera cam = current.press ? Camera.main : null;
            if (cam == null)
            {
                return;
            }
            bool has3 = Physics.Raycast(cam.ScreenPointToRay(pointer), out RaycastHit hit);
            Vector3 world = cam.ScreenToWorldPoint(new Vector3(pointer.x, pointer.y, cam.nearClipPlane));
            RaycastHit2D hit2 = Physics2D.Raycast(new Vector2(world.x, world.y), Vector2.zero);
            Transform eye = cam.transform;
            float d3 = has3 ? Vector3.Dot(hit.point - eye.position, eye.forward) : float.PositiveInfinity;
            float d2 = hit2 ? Vector3.Dot(hit2.transform.position - eye.position, eye.forward) : float.PositiveInfinity;
            Component target = has3 && d3 <= d2 ? hit.collider : hit2 ? hit2.collider : null;
            if (target == null)
            {
                return;
            }
            foreach (Component c in target.gameObjectField.components.ToArray())
            {
                if (c is MonoBehaviour b && b.enableCalled && !b.destroyed)
                {
                    Messages.Call(b, Messages.For(b).OnMouseDown);
                }
            }
        }

        internal static void Reset()
        {
            queue.Clear();
            current = new FrameInput();
            pointer = Vector2.zero;
            held = false;
        }
    }
}
