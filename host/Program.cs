// The host: plays Unity's part. It registers the program's scenes, loads the first one and runs
// frames of 1/30 s of game time, reading commands from standard input or from the file named as
// its argument (see README.md for the commands). Started with "headless" first, it runs the
// headless master, the rest of its arguments being the master's, and reads standard input. When
// copies share the stand-in servers (PROGRAM_SERVERS), frames run at the pace of real time, the
// servers' clock, and go on between commands, as each copy's game does.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            ProgramStart.Headless = args.Length > 0 && args[0] == "headless";
            TextReader input = args.Length > 0 && !ProgramStart.Headless ? new StreamReader(args[0]) : Console.In;
            ProgramStart.Register();
            Engine.LoadFirstScene(ProgramStart.FirstScene);
            if (ServerLink.Link.Enabled)
                return RunOnline(input);
            string line;
            while (!Engine.QuitRequested && (line = input.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("#"))
                    continue;
                if (!Run(line, Console.Out))
                    break;
            }
            return 0;
        }

        /// <summary>
        /// A copy sharing the servers: frames run on in real time, and each command runs as it
        /// comes in; the copy stops when the input ends.
        /// </summary>
        static int RunOnline(TextReader input)
        {
            var lines = new BlockingCollection<string>();
            var reader = new Thread(() =>
            {
                string read;
                while ((read = input.ReadLine()) != null)
                    lines.Add(read);
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();
            while (!Engine.QuitRequested && !lines.IsCompleted)
            {
                string line;
                if (!lines.TryTake(out line))
                {
                    Frames(1);
                    continue;
                }
                line = line.Trim();
                if (line.Length > 0 && !line.StartsWith("#") && !Run(line, Console.Out))
                    break;
            }
            return 0;
        }

        /// <summary>Runs one command; false when the host should stop.</summary>
        public static bool Run(string line, TextWriter output)
        {
            string[] words = line.Split(new[] { ' ' }, 2);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words[0])
            {
                case "wait":
                    Frames((int)Math.Round(float.Parse(rest, CultureInfo.InvariantCulture) / Engine.FrameTime));
                    return true;
                case "frames":
                    Frames(int.Parse(rest));
                    return true;
                case "screen":
                    foreach (var c in dfControl.HostVisibleControls())
                        output.WriteLine(PathOf(c.transform) + " " + c.GetType().Name + " " + c.HostText);
                    return true;
                case "click":
                    {
                        var c = Find(rest, output);
                        if (c != null)
                            Safely(c.HostClick);
                        Engine.Step();
                        return true;
                    }
                case "type":
                    {
                        int split = rest.IndexOf(' ');
                        string path = split < 0 ? rest : rest.Substring(0, split);
                        var box = Find(path, output) as dfTextbox;
                        if (box != null)
                            Safely(() => box.HostType(split < 0 ? "" : rest.Substring(split + 1)));
                        Engine.Step();
                        return true;
                    }
                case "drag":
                    {
                        dfControl from, to;
                        if (FindPair(rest, output, out from, out to))
                            Safely(() => Drag(from, to));
                        Engine.Step();
                        return true;
                    }
                case "hold":
                    {
                        int split = rest.LastIndexOf(' ');
                        var c = Find(rest.Substring(0, split), output);
                        if (c != null)
                            Hold(c, float.Parse(rest.Substring(split + 1), CultureInfo.InvariantCulture));
                        Engine.Step();
                        return true;
                    }
                case "key":
                    Input.Press(Key(rest));
                    Engine.Step();
                    return true;
                case "keydown":
                    Input.KeyDown(Key(rest));
                    return true;
                case "keyup":
                    Input.KeyUp(Key(rest));
                    return true;
                case "mouse":
                    {
                        var xy = rest.Split(' ');
                        Input.SetMousePosition(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture));
                        return true;
                    }
                case "mousedown":
                    Input.KeyDown(KeyCode.Mouse0 + int.Parse(rest));
                    return true;
                case "mouseup":
                    Input.KeyUp(KeyCode.Mouse0 + int.Parse(rest));
                    return true;
                case "touchdown":
                    {
                        var finger = rest.Split(' ');
                        Input.TouchDown(int.Parse(finger[0]), float.Parse(finger[1], CultureInfo.InvariantCulture), float.Parse(finger[2], CultureInfo.InvariantCulture));
                        return true;
                    }
                case "touchup":
                    Input.TouchUp(int.Parse(rest));
                    return true;
                case "axis":
                    {
                        var axis = rest.Split(' ');
                        Input.SetAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture));
                        return true;
                    }
                case "objects":
                    foreach (var go in UnityEngine.Object.FindObjectsOfType<GameObject>().Where(g => g.name.Contains(rest)))
                        output.WriteLine(PathOf(go.transform) + " " + go.transform.position);
                    return true;
                case "quit":
                    return false;
                default:
                    output.WriteLine("unknown command: " + line);
                    return true;
            }
        }

        /// <summary>What the game's handlers throw is logged, as Unity logs it, and the run goes on.</summary>
        static void Safely(Action input)
        {
            try
            {
                Engine.HostInput(input);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void Frames(int count)
        {
            var watch = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < count && !Engine.QuitRequested; i++)
            {
                Engine.Step();
                int ahead = (int)((i + 1) * Engine.FrameTime * 1000f - watch.ElapsedMilliseconds);
                if (ahead > 0 && ServerLink.Link.Enabled)
                    System.Threading.Thread.Sleep(ahead);
            }
        }

        /// <summary>
        /// A mouse drag from one control to another: the button goes down over from, the pointer
        /// moves over to (a frame runs at each place, so what follows the pointer moves), and the
        /// button comes up there.
        /// </summary>
        static void Drag(dfControl from, dfControl to)
        {
            PointAt(from);
            Input.KeyDown(KeyCode.Mouse0);
            try
            {
                dfDragEventArgs drag = from.HostDragStart();
                Engine.Step();
                PointAt(to);
                Engine.Step();
                from.HostDrop(to, drag);
            }
            finally
            {
                Input.KeyUp(KeyCode.Mouse0);
            }
        }

        /// <summary>
        /// A long press: the button goes down over the control and stays down, under the pointer,
        /// for the seconds' frames, then comes up there.
        /// </summary>
        static void Hold(dfControl c, float seconds)
        {
            PointAt(c);
            Input.KeyDown(KeyCode.Mouse0);
            bool pressed = false;
            Safely(() => pressed = c.HostPress());
            Frames((int)Math.Round(seconds / Engine.FrameTime));
            if (pressed)
                Safely(c.HostRelease);
            Input.KeyUp(KeyCode.Mouse0);
        }

        /// <summary>The pointer over the middle of the control.</summary>
        static void PointAt(dfControl c)
        {
            Rect r = c.GetScreenRect();
            Input.SetMousePosition(r.x + r.width / 2f, Screen.height - (r.y + r.height / 2f));
        }

        /// <summary>Two paths, split at the space where both name a visible control (names may hold spaces).</summary>
        static bool FindPair(string paths, TextWriter output, out dfControl from, out dfControl to)
        {
            for (int i = paths.IndexOf(' '); i > 0; i = paths.IndexOf(' ', i + 1))
            {
                from = Find(paths.Substring(0, i), TextWriter.Null);
                to = Find(paths.Substring(i + 1), TextWriter.Null);
                if (from != null && to != null)
                    return true;
            }
            from = to = null;
            output.WriteLine("no visible controls " + paths);
            return false;
        }

        static KeyCode Key(string name)
        {
            return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
        }

        static dfControl Find(string path, TextWriter output)
        {
            var c = dfControl.HostVisibleControls().FirstOrDefault(x => PathOf(x.transform).EndsWith(path, StringComparison.Ordinal));
            if (c == null)
                output.WriteLine("no visible control " + path);
            return c;
        }

        /// <summary>
        /// GameObject names joined by '/'; a later sibling of the same name gets '#2', '#3', ...
        /// so that every path names one control.
        /// </summary>
        public static string PathOf(Transform t)
        {
            string name = t.gameObject.name;
            if (t.parent != null)
            {
                int same = 0;
                foreach (Transform sibling in t.parent)
                {
                    if (sibling == t)
                        break;
                    if (sibling.gameObject.name == name)
                        same++;
                }
                if (same > 0)
                    name += "#" + (same + 1);
            }
            return t.parent == null ? name : PathOf(t.parent) + "/" + name;
        }
    }
}
