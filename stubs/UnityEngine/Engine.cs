// The engine stand-in's frame loop (plays Unity's player loop): the scene objects, the lifecycle
// calls in Unity's order, coroutines, Invoke, the destroy queue and scene loading. The host and
// the program's start drive it: RegisterScene, RegisterPrefab, LoadFirstScene, Step.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>
        /// Each Step advances game time by exactly this fixed amount, so frames here never vary in
        /// length as Unity's do with real time.
        /// </summary>
        public const float FrameTime = 1f / 30f;

        static readonly List<GameObject> sceneObjects = new List<GameObject>();
        static readonly List<Behaviour> pendingStart = new List<Behaviour>();
        static readonly HashSet<Behaviour> started = new HashSet<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> sceneOrder = new List<string>();
        static readonly Dictionary<string, Func<Object>> resources = new Dictionary<string, Func<Object>>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<string, Object> loadedResources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();
        static List<Component> deferred;
        static PendingLoad pendingLoad;

        public static bool BuildingPrefab { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>Every line the game logs, with its type, as Unity's log callback hands it on.</summary>
        public static event Action<string, string, LogType> LogMessage;

        class InvokeEntry
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
            public float repeat;
        }

        class PendingLoad
        {
            public string name;
            public bool additive;
            public AsyncOperation operation;
        }

        // ---- registration (the program's start) ----

        public static void RegisterScene(string name, Action build)
        {
            if (!scenes.ContainsKey(name))
                sceneOrder.Add(name);
            scenes[name] = build;
        }

        public static void RegisterPrefab(string name, Func<GameObject> build)
        {
            resources[name] = () =>
            {
                BuildingPrefab = true;
                try { return build(); }
                finally { BuildingPrefab = false; }
            };
        }

        /// <summary>An asset that is not a GameObject (a texture), handed out by Resources.Load.</summary>
        public static void RegisterAsset(string name, Func<Object> build)
        {
            resources[name] = build;
        }

        internal static Object LoadResource(string name)
        {
            Object o;
            if (loadedResources.TryGetValue(name, out o) && o != null)
                return o;
            Func<Object> load;
            if (!resources.TryGetValue(name, out load))
                return null;
            o = load();
            loadedResources[name] = o;
            return o;
        }

        internal static string SceneName(int index)
        {
            return index >= 0 && index < sceneOrder.Count ? sceneOrder[index] : null;
        }

        internal static int SceneIndex(string name)
        {
            return sceneOrder.IndexOf(name);
        }

        public static void LoadFirstScene(string name)
        {
            RequestLoad(name, false, null);
            ProcessSceneLoad();
        }

        /// <summary>Forgets every object, coroutine and registration, as a new run of the player would.</summary>
        public static void Reset()
        {
            foreach (var go in sceneObjects.ToArray())
            {
                if (go.transform.parent == null)
                    go.DestroyNow();
            }
            sceneObjects.Clear();
            pendingStart.Clear();
            startAfterNextFrame.Clear();
            started.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            scenes.Clear();
            sceneOrder.Clear();
            resources.Clear();
            loadedResources.Clear();
            pendingLoad = null;
            QuitRequested = false;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.DeleteAll();
            Application.loadedLevel = -1;
            Application.loadedLevelName = null;
        }

        // ---- scene objects ----

        internal static void AddSceneObject(GameObject go)
        {
            sceneObjects.Add(go);
        }

        internal static void RemoveSceneObject(GameObject go)
        {
            sceneObjects.Remove(go);
        }

        internal static List<GameObject> SceneObjects()
        {
            return sceneObjects.Where(g => !g.destroyed).ToList();
        }

        // ---- lifecycle ----

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
                Activate(c);
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                    Activate(child.gameObject);
            }
        }

        internal static void Activate(Component c)
        {
            if (deferred != null)
            {
                if (!deferred.Contains(c))
                    deferred.Add(c);
                return;
            }
            if (c.destroyed || !c.gameObject.activeInHierarchy)
                return;
            if (!c.awoken)
            {
                c.awoken = true;
                Call(c, "Awake");
            }
            var b = c as Behaviour;
            if (b != null && !b.destroyed && b.enabled && b.gameObject.activeInHierarchy)
                EnabledChanged(b, true);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (Transform child in go.transform)
            {
                if (child.gameObject.activeSelf)
                    Deactivate(child.gameObject);
            }
            foreach (var c in go.components.ToArray())
            {
                var b = c as Behaviour;
                if (b != null && b.awoken && b.enabled)
                    EnabledChanged(b, false);
                coroutines.RemoveAll(co => co.owner == c);
            }
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (enabled)
            {
                if (!started.Contains(b) && !pendingStart.Contains(b) && !startAfterNextFrame.Contains(b))
                    (hostInput && !inFrame ? startAfterNextFrame : pendingStart).Add(b);
                Call(b, "OnEnable");
            }
            else
            {
                Call(b, "OnDisable");
            }
        }

        internal static void DestroyComponent(Component c)
        {
            var b = c as Behaviour;
            if (b != null && c.awoken && b.enabled && c.gameObject.activeInHierarchy)
                Call(b, "OnDisable");
            if (c.awoken && c is MonoBehaviour)
                Call(c, "OnDestroy");
            coroutines.RemoveAll(co => co.owner == c);
            invokes.RemoveAll(i => i.owner == c);
            pendingStart.Remove(b);
            startAfterNextFrame.Remove(b);
            started.Remove(b);
        }

        internal static void QueueDestroy(Object obj, float at)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, at));
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            var key = new KeyValuePair<Type, string>(type, name);
            MethodInfo m;
            if (methodCache.TryGetValue(key, out m))
                return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            }
            methodCache[key] = m;
            return m;
        }

        static void Call(Component c, string method)
        {
            if (!(c is MonoBehaviour))
                return;
            MethodInfo m = FindMethod(c.GetType(), method);
            if (m == null || m.GetParameters().Length != 0)
                return;
            // The method's return value is dropped, so an IEnumerator Start or other message
            // declared as a coroutine never runs its body here; Unity starts such a method as a
            // coroutine.
            Invoke(c, m, null);
        }

        static object Invoke(Component c, MethodInfo m, object[] args)
        {
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static bool CallMessage(MonoBehaviour c, string method, object value)
        {
            MethodInfo m = FindMethod(c.GetType(), method);
            if (m == null)
                return false;
            Invoke(c, m, m.GetParameters().Length == 0 ? null : new[] { value });
            return true;
        }

        // ---- the frame ----

        /// <summary>One frame of FrameTime seconds of game time, in Unity's order.</summary>
        public static void Step()
        {
            inFrame = true;
            try
            {
                StepFrame();
            }
            finally
            {
                inFrame = false;
            }
        }

        /// <summary>
        /// True while a frame runs; what the host's input starts between frames belongs to the
        /// next frame, as Unity handles input in a frame's Update.
        /// </summary>
        static bool inFrame;

        /// <summary>
        /// Runs the host's input between frames. As it belongs to the next frame's Update, what it
        /// enables starts after that frame, its scene load included, as in Unity.
        /// </summary>
        public static void HostInput(Action input)
        {
            hostInput = true;
            try
            {
                input();
            }
            finally
            {
                hostInput = false;
            }
        }

        static bool hostInput;
        static readonly List<Behaviour> startAfterNextFrame = new List<Behaviour>();

        static void StepFrame()
        {
            Time.Advance(FrameTime);
            RunStarts();
            // FixedUpdate runs exactly once per frame here; Unity runs it zero or more times per
            // frame on its own fixed timestep, so code tied to the physics rate sees a different
            // cadence.
            ForEachBehaviour("FixedUpdate");
            ResumeCoroutines(Phase.Fixed);
            RunStarts();
            ForEachBehaviour("Update");
            ResumeCoroutines(Phase.Update);
            RunInvokes();
            ForEachBehaviour("LateUpdate");
            ResumeCoroutines(Phase.EndOfFrame);
            ProcessDestroyQueue();
            ProcessSceneLoad();
            pendingStart.AddRange(startAfterNextFrame);
            startAfterNextFrame.Clear();
            Input.EndFrame();
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                var b = pendingStart[0];
                pendingStart.RemoveAt(0);
                if (b.destroyed || !b.enabled || !b.gameObject.activeInHierarchy)
                    continue;
                started.Add(b);
                Call(b, "Start");
            }
        }

        static void ForEachBehaviour(string method)
        {
            foreach (var go in SceneObjects())
            {
                foreach (var c in go.components.ToArray())
                {
                    var b = c as MonoBehaviour;
                    if (b != null && !b.destroyed && b.enabled && started.Contains(b) && b.gameObject.activeInHierarchy)
                        Call(b, method);
                }
            }
        }

        static void ProcessDestroyQueue()
        {
            var due = destroyQueue.Where(p => p.Value <= Time.time + 0.0001f).ToList();
            foreach (var p in due)
            {
                destroyQueue.Remove(p);
                if (p.Key)
                    p.Key.DestroyNow();
            }
        }

        // ---- scenes ----

        internal static void RequestLoad(string name, bool additive, AsyncOperation operation)
        {
            if (name == null || !scenes.ContainsKey(name))
            {
                Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLoad = new PendingLoad { name = name, additive = additive, operation = operation };
        }

        static void ProcessSceneLoad()
        {
            var load = pendingLoad;
            if (load == null)
                return;
            pendingLoad = null;
            if (!load.additive)
            {
                foreach (var go in SceneObjects())
                {
                    if (go.transform.parent == null && !go.keepOnLoad && !go.destroyed)
                        go.DestroyNow();
                }
                Application.loadedLevel = SceneIndex(load.name);
                Application.loadedLevelName = load.name;
            }
            Debug.Log("Loading level " + load.name + (load.additive ? " (additive)" : ""));
            BuildScene(scenes[load.name]);
            if (!load.additive)
            {
                Time.LevelLoaded();
                foreach (var go in SceneObjects())
                {
                    foreach (var c in go.components.OfType<MonoBehaviour>().ToArray())
                    {
                        MethodInfo m = FindMethod(c.GetType(), "OnLevelWasLoaded");
                        if (m != null && m.GetParameters().Length == 1 && c.gameObject.activeInHierarchy)
                            Invoke(c, m, new object[] { Application.loadedLevel });
                    }
                }
            }
            if (load.operation != null)
                load.operation.done = true;
        }

        /// <summary>
        /// Builds objects as the editor would load them: their fields are set before any Awake,
        /// then Awake and OnEnable run for each, in the order they were made.
        /// </summary>
        public static void BuildScene(Action build)
        {
            var outer = deferred;
            deferred = new List<Component>();
            var mine = deferred;
            try
            {
                build();
            }
            finally
            {
                deferred = outer;
            }
            foreach (var c in mine)
                Activate(c);
        }

        // ---- coroutines ----

        enum Phase { Fixed, Update, EndOfFrame }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null)
                return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine, methodName = name };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var co in coroutines.Where(c => c.owner == owner && which(c)).ToList())
            {
                co.done = true;
                coroutines.Remove(co);
            }
        }

        static void Advance(Coroutine co)
        {
            co.resumeAt = inFrame ? Time.frameCount : Time.frameCount + 1;
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.done)
                return;
            if (!more)
            {
                Finish(co);
                return;
            }
            object y = co.routine.Current;
            co.waitingOn = y;
            var wait = y as WaitForSeconds;
            if (wait != null)
            {
                co.waitingOn = new KeyValuePair<float, float>(Time.time + wait.seconds, 0f);
                return;
            }
            var nested = y as IEnumerator;
            if (nested != null)
            {
                var child = new Coroutine { owner = co.owner, routine = nested };
                co.waitingOn = child;
                coroutines.Add(child);
                Advance(child);
                return;
            }
            var other = y as Coroutine;
            if (other != null && other.done)
                co.waitingOn = null;
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
            foreach (var parent in coroutines.Where(p => p.waitingOn == co).ToList())
            {
                parent.waitingOn = null;
                Advance(parent);
            }
        }

        static bool Ready(Coroutine co, Phase phase)
        {
            object w = co.waitingOn;
            if (w is WaitForEndOfFrame)
                return phase == Phase.EndOfFrame;
            if (w is WaitForFixedUpdate)
                return phase == Phase.Fixed;
            if (phase != Phase.Update)
                return false;
            if (co.resumeAt >= Time.frameCount)
                return false;
            if (w is KeyValuePair<float, float>)
                return Time.time >= ((KeyValuePair<float, float>)w).Key - 0.0001f;
            if (w is Coroutine)
                return false;
            if (w is WWW)
                return ((WWW)w).isDone;
            if (w is AsyncOperation)
                return ((AsyncOperation)w).isDone;
            return true;
        }

        static void ResumeCoroutines(Phase phase)
        {
            foreach (var co in coroutines.ToList())
            {
                if (co.done)
                    continue;
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    coroutines.Remove(co);
                    continue;
                }
                if (Ready(co, phase))
                    Advance(co);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            invokes.Add(new InvokeEntry { owner = owner, method = method, at = Time.time + time, repeat = repeat });
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToList())
            {
                if (!invokes.Contains(i) || i.at > Time.time + 0.0001f)
                    continue;
                if (i.owner.destroyed)
                {
                    invokes.Remove(i);
                    continue;
                }
                if (i.repeat > 0)
                    i.at += i.repeat;
                else
                    invokes.Remove(i);
                if (i.owner.gameObject.activeInHierarchy)
                    CallMessage(i.owner, i.method, null);
            }
        }

        // ---- log ----

        internal static void Log(LogType type, string message, string stackTrace)
        {
            Console.WriteLine((type == LogType.Log ? "" : type + ": ") + message);
            if (type == LogType.Exception && stackTrace != null)
                Console.WriteLine(stackTrace);
            if (LogMessage != null)
                LogMessage(message, stackTrace, type);
            Application.RaiseLog(message, stackTrace, type);
        }
    }
}
