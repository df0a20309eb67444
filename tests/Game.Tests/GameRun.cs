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
            string host = Path.Combine(Path.GetDirectoryName(typeof(GameRun).Assembly.Location), "Host.dll");
            var info = new ProcessStartInfo("dotnet", "\"" + host + "\"")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            if (setting != null)
                info.Environment[setting.Substring(0, setting.IndexOf('='))] = setting.Substring(setting.IndexOf('=') + 1);
            using (var process = Process.Start(info))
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
}
