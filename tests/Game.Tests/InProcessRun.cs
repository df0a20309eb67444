using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using UnityEngine;

namespace Game.Tests
{
    /// <summary>
    /// The program from its start inside the test's process, for jobs whose test also plays a
    /// server through a stand-in's own calls. Each such test runs in a fresh load of the game, its
    /// stand-ins and the host, so that their statics start new, as in a new run of the player; the
    /// program is driven by the host's commands.
    /// </summary>
    public class InProcessRun
    {
        static readonly string[] Fresh = { "Game", "Stubs", "Host", "Game.Tests" };

        readonly StringWriter log = new StringWriter();

        /// <summary>
        /// Outside a fresh load, runs the calling test in one and returns true (the caller then
        /// returns); inside it, returns false and the test goes on.
        /// </summary>
        public static bool Elsewhere(object test, [CallerMemberName] string name = null)
        {
            if (AssemblyLoadContext.GetLoadContext(typeof(InProcessRun).Assembly) != AssemblyLoadContext.Default)
                return false;
            Type type = new FreshLoad().LoadFromAssemblyPath(typeof(InProcessRun).Assembly.Location).GetType(test.GetType().FullName);
            try
            {
                type.GetMethod(name).Invoke(Activator.CreateInstance(type), null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        class FreshLoad : AssemblyLoadContext
        {
            protected override Assembly Load(AssemblyName name)
            {
                if (Array.IndexOf(Fresh, name.Name) < 0)
                    return null;
                return LoadFromAssemblyPath(Path.Combine(Path.GetDirectoryName(typeof(InProcessRun).Assembly.Location), name.Name + ".dll"));
            }
        }

        /// <summary>Starts the program as the host does: its scenes registered, the first one loaded.</summary>
        public InProcessRun()
        {
            Engine.LogMessage += (message, stackTrace, type) =>
            {
                lock (log)
                {
                    log.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
                    if (type == LogType.Exception)
                        log.WriteLine(stackTrace);
                }
            };
            ProgramStart.Register();
            Engine.LoadFirstScene(ProgramStart.FirstScene);
        }

        /// <summary>Runs host commands; returns what they printed.</summary>
        public string Play(params string[] commands)
        {
            var output = new StringWriter();
            foreach (string command in commands)
                Host.Program.Run(command, output);
            lock (log)
                log.Write(output.ToString());
            return output.ToString();
        }

        /// <summary>All the game logged and the commands printed so far.</summary>
        public string Log
        {
            get
            {
                lock (log)
                    return log.ToString();
            }
        }
    }
}
