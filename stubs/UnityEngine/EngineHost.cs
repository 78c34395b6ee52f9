// Host side of the engine stand-in (not an engine API): scene list, player loop, messages, coroutines and levels.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        static readonly List<GameObject> scene = new List<GameObject>();
        static readonly List<GameObject> pending = new List<GameObject>();
        static readonly HashSet<GameObject> pendingSet = new HashSet<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, double>> doomed = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly List<KeyValuePair<string, Action>> levels = new List<KeyValuePair<string, Action>>();
        internal static int suspend, loadedLevel = -1;
        internal static AsyncOperation pendingLoad;
        static bool inFrame, quitSent;
        static int tick, updateTick;
        const double Eps = 1e-5;

        public static float FrameStep = 0.02f;
        public static bool QuitRequested { get; private set; }
        public static readonly List<Exception> Errors = new List<Exception>();

        static partial void PhysicsStep();
        static partial void ModulesUpdate();
        static partial void RenderStep();
        static partial void ResetModules();
        static partial void ResetPlayMaker();
        static partial void ResetPlugins();

        public static void Reset()
        {
            foreach (GameObject go in scene.ToArray())
            {
                foreach (Component c in go.components) c.destroyed = true;
                go.destroyed = true;
            }
            scene.Clear();
            pending.Clear();
            pendingSet.Clear();
            routines.Clear();
                doomed.Clear();
            levels.Clear();
            Errors.Clear();
            suspend = 0;
            loadedLevel = -1;
            pendingLoad = null;
            inFrame = quitSent = false;
            QuitRequested = false;
            FrameStep = 0.02f;
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reset();
            QualitySettings.Reset();
            RenderSettings.Reset();
            Screen.Reset();
            Cursor.Reset();
            LayerMask.Reset();
            Random.InitState(0);
            ResetModules();
            ResetPlayMaker();
            ResetPlugins();
        }

        // ---- scene bookkeeping ----
        internal static void Register(GameObject go)
        {
            scene.Add(go);
            if (suspend > 0) Pend(go);
        }
        internal static void Unregister(GameObject go) { scene.Remove(go); }
        internal static bool Live(GameObject go) { return !go.destroyed && !go.prefab; }
        internal static GameObject[] Scene() { return scene.ToArray(); }

        static void Pend(GameObject go)
        {
            if (pendingSet.Add(go)) pending.Add(go);
        }

        public static GameObject MakePrefab(GameObject go)
        {
            List<GameObject> gos = new List<GameObject> { go };
            go.transform.Descendants(gos);
            foreach (GameObject g in gos)
            {
                g.prefab = true;
                scene.Remove(g);
            }
            return go;
        }

        internal static IEnumerable<Object> FindLive(Type type)
        {
            foreach (GameObject go in Scene())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            List<MonoBehaviour> l = new List<MonoBehaviour>();
            foreach (GameObject go in scene) foreach (Component c in go.components) if (c is MonoBehaviour mb) l.Add(mb);
            return l;
        }

        static bool Running(MonoBehaviour mb)
        {
            return mb.onState && !mb.destroyed && !mb.dying && mb.enabledFlag && Live(mb.owner) && mb.owner.activeInHierarchy;
        }

        // ---- activation: Awake / OnEnable / OnDisable follow the object's state ----
        internal static void Sync(MonoBehaviour mb)
        {
            GameObject go = mb.owner;
            if (mb.destroyed || mb.dying || !Live(go)) return;
            if (suspend > 0) { Pend(go); return; }
            if (!go.activeInHierarchy)
            {
                StopRoutines(mb, c => true);
                if (mb.onState) { mb.onState = false; Send(mb, "OnDisable"); }
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
                if (mb.destroyed || mb.dying || !go.activeInHierarchy) return;
            }
            if (mb.enabledFlag != mb.onState)
            {
                mb.onState = mb.enabledFlag;
                Send(mb, mb.onState ? "OnEnable" : "OnDisable");
            }
        }

        internal static void SyncTree(GameObject root)
        {
            Transform p = root.transform.parentT;
            if (p != null && p.owner.prefab && !root.prefab) MakePrefab(root);
            List<GameObject> gos = new List<GameObject> { root };
            root.transform.Descendants(gos);
            foreach (GameObject go in gos)
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb) Sync(mb);
        }

        internal static void AfterBuild()
        {
            if (suspend > 0) return;
            while (pending.Count > 0)
            {
                GameObject[] gos = pending.ToArray();
                pending.Clear();
                pendingSet.Clear();
                foreach (GameObject go in gos)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb) Sync(mb);
            }
        }

        internal static void SendDestroyMessages(MonoBehaviour mb)
        {
            if (mb.dying) return;
            mb.dying = true;
            StopRoutines(mb, c => true);
            if (mb.onState) { mb.onState = false; Send(mb, "OnDisable"); }
            if (mb.awoken) Send(mb, "OnDestroy");
        }

        // ---- messages by name ----
        static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1 && (found == null || m.GetParameters().Length == 0)) found = m;
            return methods[(type, name)] = found;
        }

        internal static bool Has(MonoBehaviour mb, string name) { return Method(mb.GetType(), name) != null; }

        internal static object Call(MonoBehaviour mb, string name, object arg, bool warn)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null)
            {
                if (warn) Debug.LogError("Method " + name + " not found on " + mb.GetType().Name);
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null
                : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
            try { return m.Invoke(mb, args); }
            catch (TargetInvocationException e) { Report(e.InnerException); return null; }
        }

        internal static void Send(MonoBehaviour mb, string name, object arg = null)
        {
            if (Call(mb, name, arg, false) is IEnumerator e && name != "Awake" && name != "OnDestroy" && name != "OnDisable") StartRoutine(mb, e);
        }

        static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogError(e.ToString());
        }

        // ---- coroutines ----
        internal static Coroutine StartRoutine(MonoBehaviour mb, IEnumerator e)
        {
            if (mb.destroyed || mb.dying || !Live(mb.owner) || !mb.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = mb };
            c.stack.Push(e);
            routines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopRoutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (Coroutine c in routines) if (c.owner == mb && match(c)) c.done = true;
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { Finish(c); return; }
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Report(ex); Finish(c); return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = cur;
                c.tick = ++tick;
                if (cur is WaitForSeconds w) c.resumeAt = Time.now + w.seconds;
                if (cur is Coroutine child && !child.done) child.waiter = c;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            Coroutine w = c.waiter;
            if (w != null && !w.done && w.wait == c && Alive(w.owner)) Step(w);
        }

        static bool Alive(MonoBehaviour mb) { return !mb.destroyed && !mb.dying && Live(mb.owner) && mb.owner.activeInHierarchy; }

        enum Phase { Fixed, Update, EndOfFrame }

        static void RunRoutines(Phase phase)
        {
            int phaseTick = ++tick;
            foreach (Coroutine c in routines.ToArray())
            {
                if (c.done) continue;
                if (!Alive(c.owner)) { c.done = true; continue; }
                object w = c.wait;
                bool ready;
                if (w is WaitForFixedUpdate) ready = phase == Phase.Fixed && c.tick < phaseTick;
                else if (w is WaitForEndOfFrame) ready = phase == Phase.EndOfFrame && c.tick < phaseTick;
                else if (phase != Phase.Update || c.tick >= updateTick) ready = false;
                else if (w is WaitForSeconds) ready = Time.now >= c.resumeAt - Eps;
                else if (w is Coroutine child) ready = child.done;
                else if (w is AsyncOperation op) ready = op.isDone;
                else ready = true;
                if (ready) Step(c);
            }
            routines.RemoveAll(c => c.done);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            doomed.Add(new KeyValuePair<Object, double>(obj, Time.now + t));
        }

        static void ProcessDestroys()
        {
            for (bool any = true; any;)
            {
                any = false;
                foreach (KeyValuePair<Object, double> d in doomed.ToArray())
                {
                    if (Time.now < d.Value - Eps) continue;
                    doomed.Remove(d);
                    any = true;
                    if (!d.Key.destroyed) d.Key.DestroyNow();
                }
            }
        }

        // ---- levels ----
        public static void RegisterLevel(string name, Action build) { levels.Add(new KeyValuePair<string, Action>(name, build)); }
        public static void LoadFirstLevel() { DoLoad(new AsyncOperation(), false); }

        internal static int LevelIndex(string name) { return levels.FindIndex(l => l.Key == name); }

        internal static AsyncOperation RequestLoad(int index, bool async)
        {
            if (index < 0 || index >= levels.Count)
            {
                Debug.LogError("Level " + index + " couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = pendingLoad = new AsyncOperation { level = index };
            // A synchronous load outside a frame happens at once. Any other load runs in DoLoad at
            // the end of the current frame, so an async load completes in one step rather than in
            // the background over several frames as in the engine.
            if (!async && !inFrame) DoLoad(op, true);
            return op;
        }

        static void DoLoad(AsyncOperation load, bool message)
        {
            if (pendingLoad == load) pendingLoad = null;
            foreach (GameObject go in Scene())
                if (!go.destroyed && go.transform.parentT == null && !go.keepOnLoad) go.DestroyNow();
            loadedLevel = load.level;
            suspend++;
            try { levels[load.level].Value(); }
            finally { suspend--; }
            AfterBuild();
            if (message)
                foreach (MonoBehaviour mb in Behaviours())
                    if (Alive(mb) && mb.awoken) Send(mb, "OnLevelWasLoaded", load.level);
            load.finished = true;
        }

        // ---- quitting ----
        internal static void RequestQuit()
        {
            QuitRequested = true;
            if (!inFrame) SendQuit();
        }

        static void SendQuit()
        {
            if (quitSent) return;
            quitSent = true;
            foreach (MonoBehaviour mb in Behaviours()) if (Alive(mb)) Call(mb, "OnApplicationQuit", null, false);
        }

        // ---- the player loop ----
        public static void RunSeconds(float s) { RunFrames((int)Math.Ceiling(s / FrameStep - 1e-4)); }

        public static void RunFrames(int n = 1)
        {
            for (int i = 0; i < n && !QuitRequested; i++) Frame();
        }

        static void StartIfNeeded(MonoBehaviour mb)
        {
            if (mb.started) return;
            mb.started = true;
            Send(mb, "Start");
        }

        static void Frame()
        {
            inFrame = true;
            Time.frames++;
            Time.frameDelta = FrameStep;
            try
            {
                Input.NextFrame();
                AfterBuild();
                foreach (MonoBehaviour mb in Behaviours()) if (Running(mb)) StartIfNeeded(mb);
                Time.inFixed = true;
                // Each frame runs exactly one fixed step here, where the engine runs as many as
                // the elapsed time calls for, possibly none.
                foreach (MonoBehaviour mb in Behaviours())
                    if (Running(mb)) { StartIfNeeded(mb); if (Running(mb)) Call(mb, "FixedUpdate", null, false); }
                RunRoutines(Phase.Fixed);
                PhysicsStep();
                Time.inFixed = false;
                updateTick = ++tick;
                foreach (MonoBehaviour mb in Behaviours())
                    if (Running(mb)) { StartIfNeeded(mb); if (Running(mb)) Call(mb, "Update", null, false); }
                RunRoutines(Phase.Update);
                ModulesUpdate();
                // Objects made during Update start before the frame ends (documented), so before LateUpdate and rendering.
                foreach (MonoBehaviour mb in Behaviours())
                    if (Running(mb)) { StartIfNeeded(mb); if (Running(mb)) Call(mb, "LateUpdate", null, false); }
                RenderStep();
                RunRoutines(Phase.EndOfFrame);
                // Due destroys are carried out here, after rendering and end-of-frame coroutines,
                // whereas the engine finishes pending destroys after the Update loop but before
                // rendering.
                ProcessDestroys();
                if (pendingLoad != null) DoLoad(pendingLoad, true);
                if (QuitRequested) SendQuit();
            }
            finally
            {
                Time.inFixed = false;
                inFrame = false;
            }
            Time.now += FrameStep;
        }
    }
}
