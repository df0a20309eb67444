using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Game.Tests
{
    /// <summary>
    /// A copy of the program in a process of its own, as the README's "Online play" starts it: the
    /// stand-in server program, or the host (a player or the headless master) sharing those
    /// servers. A host copy's frames run on in real time; a test sends it commands and waits for
    /// what it prints.
    /// </summary>
    public sealed class OnlineCopy : IDisposable
    {
        static readonly string Bin = Path.GetDirectoryName(typeof(OnlineCopy).Assembly.Location);

        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        string folder;

        OnlineCopy(string program, string arguments, string servers, string workingDirectory, string prefs)
        {
            var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(Bin, program) + "\" " + arguments)
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                WorkingDirectory = workingDirectory ?? Bin,
            };
            if (servers != null)
                info.Environment["PROGRAM_SERVERS"] = servers;
            if (prefs != null)
                info.Environment["PROGRAM_PLAYER_PREFS"] = prefs;
            process = Process.Start(info);
            process.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    lock (output)
                        output.AppendLine(e.Data);
            };
            process.ErrorDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                    lock (output)
                        output.AppendLine(e.Data);
            };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
        }

        /// <summary>The stand-in server program on a free local port; its address is Address.</summary>
        public static OnlineCopy Servers()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var servers = new OnlineCopy("Servers.dll", port.ToString(), null, null, null) { Address = "127.0.0.1:" + port };
            servers.WaitFor("Servers listening");
            return servers;
        }

        /// <summary>
        /// The host sharing the servers: a player (with its saved preferences in prefs, when
        /// given), or, with "headless ...", the headless master (in a folder of its own, where it
        /// keeps its logs).
        /// </summary>
        public static OnlineCopy Host(OnlineCopy servers, string arguments = "", string prefs = null)
        {
            string folder = null;
            if (arguments.StartsWith("headless"))
            {
                folder = Path.Combine(Path.GetTempPath(), "program-headless-" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(folder);
            }
            return new OnlineCopy("Host.dll", arguments, servers.Address, folder, prefs) { folder = folder };
        }

        public string Address { get; private set; }

        public string Output
        {
            get
            {
                lock (output)
                    return output.ToString();
            }
        }

        public void Send(params string[] commands)
        {
            foreach (string command in commands)
                process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
        }

        /// <summary>
        /// Waits until the output from index from on holds text (the copy's frames go on
        /// meanwhile); returns the output from there. Fails, with what was printed, after seconds.
        /// </summary>
        public string WaitFor(string text, int seconds = 60, int from = 0)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                string printed = Output.Substring(Math.Min(from, Output.Length));
                if (printed.Contains(text))
                    return printed;
                if (watch.Elapsed.TotalSeconds > seconds || process.HasExited)
                    throw new TimeoutException("No \"" + text + "\" in:\n" + Tail(printed));
                Thread.Sleep(100);
            }
        }

        /// <summary>Prints the screen and returns what it shows, once it shows text.</summary>
        public string Screen(string text, int seconds = 60)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                int from = Output.Length;
                Send("screen", "screen-end");
                string shown = WaitFor("unknown command: screen-end", seconds, from);
                if (shown.Contains(text) || watch.Elapsed.TotalSeconds > seconds)
                    return shown;
                Thread.Sleep(500);
            }
        }

        static string Tail(string text)
        {
            return text.Length > 6000 ? text.Substring(text.Length - 6000) : text;
        }

        /// <summary>Stops the copy as a player closing it would.</summary>
        public void Dispose()
        {
            try
            {
                if (!process.HasExited)
                    process.Kill(true);
                process.WaitForExit(10000);
            }
            catch (InvalidOperationException)
            {
            }
            process.Dispose();
            if (folder != null)
                Directory.Delete(folder, true);
        }
    }
}
