// The host: plays Unity's part. It registers the program's scenes, loads the first one and runs
// frames of 1/30 s of game time, reading commands from standard input or from the file named as
// its argument (see README.md for the commands).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            TextReader input = args.Length > 0 ? new StreamReader(args[0]) : Console.In;
            ProgramStart.Register();
            Engine.LoadFirstScene(ProgramStart.FirstScene);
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
                input();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static void Frames(int count)
        {
            for (int i = 0; i < count && !Engine.QuitRequested; i++)
                Engine.Step();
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
