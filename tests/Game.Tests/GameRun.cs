using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    /// <summary>
    /// Runs the program from its start in a process of its own (the host, as a player would start
    /// it), feeding it host commands, and returns what it printed.
    /// </summary>
    public static class GameRun
    {
        public static string Play(params string[] commands)
        {
            return PlayWith(null, commands);
        }

        /// <summary>As Play, with one setting (an environment variable, "NAME=value") for the run.</summary>
        public static string PlayWith(string setting, params string[] commands)
        {
            using (var process = StartHost(setting))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                foreach (var command in commands)
                    process.StandardInput.WriteLine(command);
                process.StandardInput.WriteLine("quit");
                process.StandardInput.Close();
                process.WaitForExit(120000);
                return output.Result;
            }
        }

        /// <summary>The host started with its input and output redirected, with one setting or none.</summary>
        internal static Process StartHost(string setting)
        {
            string host = Path.Combine(Path.GetDirectoryName(typeof(GameRun).Assembly.Location), "Host.dll");
            var info = new ProcessStartInfo("dotnet", "\"" + host + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            if (setting != null)
                info.Environment[setting.Substring(0, setting.IndexOf('='))] = setting.Substring(setting.IndexOf('=') + 1);
            return Process.Start(info);
        }

        /// <summary>The commands of a start, then more.</summary>
        public static string[] After(string[] first, params string[] then)
        {
            var all = new string[first.Length + then.Length];
            first.CopyTo(all, 0);
            then.CopyTo(all, first.Length);
            return all;
        }

        /// <summary>How often part stands in text.</summary>
        public static int Count(string text, string part)
        {
            int count = 0;
            for (int i = text.IndexOf(part); i >= 0; i = text.IndexOf(part, i + part.Length))
                count++;
            return count;
        }
    }

    /// <summary>
    /// The program run from its start by the host, driven a few commands at a time: Ask sends
    /// commands and returns what they printed, so a test can choose its next commands from it.
    /// </summary>
    public sealed class GameSession : IDisposable
    {
        readonly Process process;
        readonly BlockingCollection<string> lines = new BlockingCollection<string>();
        int asked;

        public GameSession(params string[] start)
        {
            process = GameRun.StartHost(null);
            process.OutputDataReceived += (sender, line) =>
            {
                if (line.Data != null)
                    lines.Add(line.Data);
                else
                    lines.CompleteAdding();
            };
            process.BeginOutputReadLine();
            Ask(start);
        }

        /// <summary>
        /// Runs the commands and returns their output: a last, unknown command marks its end.
        /// </summary>
        public string Ask(params string[] commands)
        {
            string end = "unknown command: asked " + ++asked;
            foreach (string command in commands)
                process.StandardInput.WriteLine(command);
            process.StandardInput.WriteLine("asked " + asked);
            var output = new System.Text.StringBuilder();
            string line;
            while (lines.TryTake(out line, TimeSpan.FromSeconds(120)) && line != end)
                output.AppendLine(line);
            return output.ToString();
        }

        public void Dispose()
        {
            process.StandardInput.WriteLine("quit");
            process.StandardInput.Close();
            process.WaitForExit(60000);
            process.Dispose();
        }
    }
}
