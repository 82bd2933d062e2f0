using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Player
{
    /// <summary>
    /// The frame loop and the typed commands. Frames run at 30 a second of real time; a background thread
    /// reads command lines from the process's standard input into a queue, and the loop runs one command at
    /// a time on the engine's thread: it acts, runs frames until the gesture has played out (or for the
    /// time asked), then prints the screen. Ends on `quit`, on Application.Quit, or at the end of the input.
    /// </summary>
    public sealed class Host
    {
        const int FramesPerSecond = 30;
        /// <summary>Frames run after a command: 0.4 s, long enough for a tap or key and its reaction (a window closes in 0.3 s).</summary>
        const int SettleFrames = 12;
        /// <summary>A drag plays over 8 frames before it settles.</summary>
        const int DragFrames = 8;

        readonly BlockingCollection<string> commands = new BlockingCollection<string>();
        readonly TextWriter output = Console.Out;
        bool quitting;
        /// <summary>Frames left before the running command's screen is printed; -1 when no command runs.</summary>
        int framesLeft = -1;

        public int Run()
        {
            Application.quitting += () => quitting = true;
            var reader = new Thread(ReadCommands) { IsBackground = true, Name = "commands" };
            reader.Start();

            var clock = Stopwatch.StartNew();
            long frame = 0;
            while (true)
            {
                if (framesLeft < 0 && commands.TryTake(out string line))
                {
                    if (!Execute(line.Trim()))
                    {
                        return Quit();
                    }
                }
                if (framesLeft == 0)
                {
                    framesLeft = -1;
                    ScreenPrinter.Print(output);
                    continue;
                }
                if (framesLeft < 0 && commands.IsCompleted)
                {
                    return 0;
                }

                RunFrame();
                if (quitting)
                {
                    return Quit();
                }
                if (framesLeft > 0)
                {
                    framesLeft--;
                }

                frame++;
                long due = frame * 1000 / FramesPerSecond;
                long now = clock.ElapsedMilliseconds;
                if (due > now)
                {
                    Thread.Sleep((int)(due - now));
                }
                else if (now - due > 1000)
                {
                    // Far behind (a slow frame): carry on from now rather than rush to catch up.
                    frame = now * FramesPerSecond / 1000;
                }
            }
        }

        /// <summary>Lines of standard input, read through the process's own stream (the engine empties Console.In).</summary>
        void ReadCommands()
        {
            using (var reader = new StreamReader(Console.OpenStandardInput(), Encoding.UTF8))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.Trim().Length > 0)
                    {
                        commands.Add(line);
                    }
                }
            }
            commands.CompleteAdding();
        }

        static void RunFrame()
        {
            try
            {
                Engine.Frame();
            }
            catch (Exception e)
            {
                UnityEngine.Debug.LogException(e);
            }
        }

        int Quit()
        {
            output.WriteLine("[quit]");
            output.Flush();
            return 0;
        }

        /// <summary>Runs one command; false for `quit`. Sets the frames to run before the screen is printed.</summary>
        bool Execute(string line)
        {
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
            framesLeft = SettleFrames;
            try
            {
                switch (verb)
                {
                    case "screen":
                        framesLeft = 0;
                        break;
                    case "click":
                        Click(Resolve(rest));
                        break;
                    case "tap":
                        float[] tap = Numbers(rest, 2);
                        Input.SimulateTap(new Vector2(tap[0], tap[1]));
                        break;
                    case "drag":
                        // A finger's path: X1 Y1 X2 Y2, then optionally more points it passes through.
                        int count = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
                        float[] drag = Numbers(rest, Math.Max(4, count + count % 2));
                        var path = new Vector2[drag.Length / 2 - 1];
                        for (int i = 0; i < path.Length; i++)
                        {
                            path[i] = new Vector2(drag[2 * i + 2], drag[2 * i + 3]);
                        }
                        Input.SimulateDrag(new Vector2(drag[0], drag[1]), path);
                        framesLeft += DragFrames * path.Length;
                        break;
                    case "scroll":
                        Input.SimulateScroll(Numbers(rest, 1)[0]);
                        break;
                    case "type":
                        Type(rest);
                        break;
                    case "key":
                        if (rest != "back")
                        {
                            throw new ArgumentException("unknown key '" + rest + "' (only: key back)");
                        }
                        Input.SimulateKey(KeyCode.Escape);
                        break;
                    case "wait":
                        float seconds = Numbers(rest, 1)[0];
                        framesLeft = Math.Max(0, (int)Math.Ceiling(seconds * FramesPerSecond));
                        break;
                    case "quit":
                        return false;
                    default:
                        throw new ArgumentException("unknown command '" + verb + "' (screen, click PATH, tap X Y, drag X1 Y1 X2 Y2, scroll D, type PATH TEXT, key back, wait SECONDS, quit)");
                }
            }
            catch (ArgumentException e)
            {
                output.WriteLine("error: " + e.Message);
                framesLeft = 0;
            }
            catch (Exception e)
            {
                // A script's exception inside a click handler: logged like any other, the screen still printed.
                UnityEngine.Debug.LogException(e);
                output.WriteLine("error: " + verb + " raised " + e.GetType().Name + ": " + e.Message);
            }
            return true;
        }

        static float[] Numbers(string text, int count)
        {
            string[] parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var result = new float[count];
            if (parts.Length != count)
            {
                throw new ArgumentException("expected " + count + " number(s), got '" + text + "'");
            }
            for (int i = 0; i < count; i++)
            {
                if (!float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out result[i]))
                {
                    throw new ArgumentException("not a number: '" + parts[i] + "'");
                }
            }
            return result;
        }

        /// <summary>
        /// An active object by its path: from a root, or the end of a longer path (GameObject.Find's rule).
        /// `PATH#N` is the N-th of the objects that the screen prints with that path (e.g. a store's cells).
        /// </summary>
        static GameObject Resolve(string path)
        {
            int nth = 1;
            int mark = path.LastIndexOf('#');
            if (mark > 0 && int.TryParse(path.Substring(mark + 1), out int n) && n > 0)
            {
                nth = n;
                path = path.Substring(0, mark);
            }
            if (path.Length == 0)
            {
                throw new ArgumentException("no path given");
            }
            GameObject found = nth == 1 ? GameObject.Find(path) : null;
            if (found != null)
            {
                return found;
            }
            foreach (GameObject go in ScreenPrinter.ActiveObjects())
            {
                string full = ScreenPrinter.PathOf(go);
                if ((full == path || full.EndsWith("/" + path)) && --nth == 0)
                {
                    return go;
                }
            }
            throw new ArgumentException("no active object at '" + path + "'");
        }

        /// <summary>
        /// A click as the event system delivers it: pointer down, up and click, each to the nearest object
        /// (the one at the path or an ancestor) that handles it, on every enabled handler there.
        /// </summary>
        static void Click(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            bool handled = Send<IPointerDownHandler>(target, h => h.OnPointerDown(data));
            handled |= Send<IPointerUpHandler>(target, h => h.OnPointerUp(data));
            handled |= Send<IPointerClickHandler>(target, h => h.OnPointerClick(data));
            if (!handled)
            {
                throw new ArgumentException("nothing at '" + ScreenPrinter.PathOf(target) + "' takes a click");
            }
        }

        static bool Send<T>(GameObject target, Action<T> send) where T : class
        {
            for (Transform t = target.transform; t != null; t = t.parent)
            {
                bool found = false;
                foreach (Component c in t.GetComponents<Component>())
                {
                    if (c is T handler && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    {
                        found = true;
                        send(handler);
                    }
                }
                if (found)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// `type PATH TEXT`: the InputField at PATH (or under it) is selected, takes the text, and ends its edit;
        /// a Slider at PATH takes TEXT as its value.
        /// PATH may hold spaces: the first split whose path leads to an InputField is taken.
        /// </summary>
        static void Type(string rest)
        {
            for (int space = rest.IndexOf(' '); space > 0; space = rest.IndexOf(' ', space + 1))
            {
                GameObject go;
                try
                {
                    go = Resolve(rest.Substring(0, space));
                }
                catch (ArgumentException)
                {
                    continue;
                }
                InputField field = go.GetComponent<InputField>() ?? go.GetComponentInChildren<InputField>();
                if (field != null)
                {
                    field.Select();
                    field.text = rest.Substring(space + 1);
                    field.onEndEdit.Invoke(field.text);
                    return;
                }
                Slider slider = go.GetComponent<Slider>();
                if (slider != null && float.TryParse(rest.Substring(space + 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float value))
                {
                    // A slider's knob moved to the value.
                    slider.value = value;
                    return;
                }
            }
            throw new ArgumentException("no InputField or Slider at the path in 'type " + rest + "' (type PATH TEXT)");
        }
    }
}
