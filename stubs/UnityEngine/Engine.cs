// Stand-in for Unity's player loop: the host calls Engine.Step(seconds) for each frame. It runs
// Awake/OnEnable/Start/FixedUpdate/Update/LateUpdate/OnDisable/OnDestroy by name, coroutines,
// Invoke, timed calls, the physics step, frame hooks (LeanTween), the UI meshes and the destroy
// queue, on a simulated clock that Time reads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(float time, bool realtime, Action action)> timed = new List<(float, bool, Action)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>Called once a frame after the coroutines (LeanTween ticks here).</summary>
        public static event Action onUpdate;
        /// <summary>Called at the end of each frame, after the destroy queue (scene loads happen here).</summary>
        internal static event Action onEndOfFrame;
        internal static bool inFixedUpdate;
        static float fixedAccumulator;

        internal class Invocation { public MonoBehaviour owner; public string method; public float time, repeat; }

        internal static MethodInfo Method(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message method by name, private or not; exceptions are logged as Unity does.</summary>
        internal static object Call(object target, string name, object arg)
        {
            MethodInfo m = Method(target.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                return m.Invoke(target, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static void Added(Component c)
        {
            if (!(c is Behaviour b)) return;
            behaviours.Add(b);
            if (c.gameObject.activeInHierarchy) Activate(b);
        }

        static void Activate(Behaviour b)
        {
            if (b.destroyed) return;
            if (!b.awoken) { b.awoken = true; if (b is MonoBehaviour) Call(b, "Awake", null); }
            if (b.enabled && !b.enabledCalled && !b.destroyed && b.gameObject.activeInHierarchy)
            {
                b.enabledCalled = true;
                if (b is MonoBehaviour) Call(b, "OnEnable", null);
            }
        }

        static void Deactivate(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            if (b is MonoBehaviour) Call(b, "OnDisable", null);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Activate(b); else Deactivate(b);
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            // Parents first, then their children, each in component order.
            var objects = new List<GameObject>();
            Hierarchy(go, objects);
            foreach (GameObject o in objects)
            {
                if (nowActive && !o.activeInHierarchy) continue;
                foreach (Component c in o.components.ToArray())
                    if (c is Behaviour b)
                    {
                        if (nowActive) Activate(b);
                        else { Deactivate(b); if (b is MonoBehaviour mb) StopCoroutines(mb); }
                    }
            }
        }

        static void Hierarchy(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.transform.children.ToArray()) Hierarchy(t.gameObject, list);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.children.ToArray()) DestroyNow(t.gameObject);
                foreach (Component c in go.components.ToArray()) DestroyNow(c);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                go.transform.destroyed = true;
                GameObject.all.Remove(go);
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is Behaviour b)
                {
                    Deactivate(b);
                    if (b.awoken && b is MonoBehaviour) Call(b, "OnDestroy", null);
                    behaviours.Remove(b);
                    if (b is MonoBehaviour mb) { StopCoroutines(mb); invokes.RemoveAll(i => i.owner == mb); }
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                Physics.Removed(c);
            }
            else obj.destroyed = true;
        }

        internal static void Schedule(float delay, bool realtime, Action action)
            => timed.Add(((realtime ? Time.realtimeSinceStartup : Time.time) + delay, realtime, action));

        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
            => invokes.Add(new Invocation { owner = owner, method = method, time = Time.time + time, repeat = repeat });

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            if (routine == null) { co.done = true; return co; }
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner) { foreach (var c in coroutines) if (c.owner == owner) c.stopped = true; }

        /// <summary>Runs a coroutine to its next wait.</summary>
        static void Advance(Coroutine co)
        {
            co.waitingFor = null;
            while (co.stack.Count > 0 && !co.stopped)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.stopped = true; break; }
                if (!more) { co.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (y is WaitForSeconds w) co.waitingFor = Time.time + w.seconds;
                else co.waitingFor = y ?? (object)"frame";
                return;
            }
            co.done = true;
        }

        static bool Ready(Coroutine co, string phase)
        {
            switch (co.waitingFor)
            {
                case float until: return phase == "update" && Time.time >= until;
                case WaitForEndOfFrame _: return phase == "end";
                case WaitForFixedUpdate _: return phase == "fixed";
                case Coroutine other: return phase == "update" && (other.done || other.stopped);
                // A coroutine started during Update that yields null is resumed by the
                // RunCoroutines call later in the same Step, one frame sooner than in Unity, where
                // it resumes after the next frame's Update.
                case string _: return phase == "update";
                default: return phase == "update";
            }
        }

        static void RunCoroutines(string phase)
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.stopped || co.done || co.owner == null) continue;
                if (!Ready(co, phase)) continue;
                Advance(co);
            }
            coroutines.RemoveAll(c => c.stopped || c.done || (object)c.owner == null || c.owner.destroyed);
        }

        static void Each(string message, Func<Behaviour, bool> when)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b is MonoBehaviour && !b.destroyed && b.isActiveAndEnabled && when(b)) Call(b, message, null);
        }

        static void RunStarts()
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.started && !b.destroyed && b.isActiveAndEnabled && b.awoken)
                {
                    b.started = true;
                    // The value Start returns is dropped, so the body of an IEnumerator Start
                    // never runs here, whereas Unity starts it as a coroutine.
                    if (b is MonoBehaviour) Call(b, "Start", null);
                }
        }

        /// <summary>One frame of the given length: fixed steps, Start, Update, coroutines, LateUpdate, UI meshes, end of frame.</summary>
        public static void Step(float seconds)
        {
            Time.BeginFrame(seconds);
            RunStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                inFixedUpdate = true;
                Each("FixedUpdate", b => b.started);
                Physics.Simulate(Time.fixedDeltaTime);
                inFixedUpdate = false;
                RunCoroutines("fixed");
            }
            RunStarts();
            Each("Update", b => b.started);
            RunCoroutines("update");
            RunTimed();
            onUpdate?.Invoke();
            Each("LateUpdate", b => b.started);
            UI.Graphic.RebuildDirty();
            Camera.Render();
            RunCoroutines("end");
            EndOfFrame();
        }

        internal static void EndOfFrame()
        {
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch) DestroyNow(o);
            }
            onEndOfFrame?.Invoke();
        }

        static void RunTimed()
        {
            foreach (var t in timed.ToArray())
                if ((t.realtime ? Time.realtimeSinceStartup : Time.time) >= t.time) { timed.Remove(t); t.action(); }
            foreach (var inv in invokes.ToArray())
            {
                if (Time.time < inv.time || !invokes.Contains(inv)) continue;
                if (inv.owner == null) { invokes.Remove(inv); continue; }
                if (inv.repeat > 0f) inv.time += inv.repeat; else invokes.Remove(inv);
                Call(inv.owner, inv.method, null);
            }
        }

        /// <summary>Sends OnApplicationPause to every active behaviour, as the OS does when the app goes to the background.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b is MonoBehaviour && !b.destroyed && b.isActiveAndEnabled) Call(b, "OnApplicationPause", paused);
        }

        /// <summary>Runs frames of 1/60 s for the given simulated time.</summary>
        public static void Run(float seconds) { for (float t = 0f; t < seconds - 1e-4f; t += 1f / 60f) Step(1f / 60f); }

        /// <summary>Destroys every object and forgets every statics-free engine state, for a fresh start in tests.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray()) if (go.transform.parent == null) DestroyNow(go);
            behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); timed.Clear();
            Time.Reset();
            fixedAccumulator = 0f;
        }
    }

    public static class Time
    {
        public static float deltaTime => Engine.inFixedUpdate ? fixedDeltaTime : frameDelta;
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// fixedTime is the current time here; in Unity it is the time at which the latest fixed
        /// step began, advancing in fixedDeltaTime steps.
        /// </summary>
        public static float fixedTime => time;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        static float frameDelta, levelLoadTime;

        internal static void BeginFrame(float seconds)
        {
            unscaledDeltaTime = seconds;
            frameDelta = Mathf.Min(seconds, maximumDeltaTime) * timeScale;
            time += frameDelta;
            unscaledTime += seconds;
            // realtimeSinceStartup advances by the frame length passed to Step, not by wall-clock
            // time as in Unity, and maximumDeltaTime does not cap it.
            realtimeSinceStartup += seconds;
            frameCount++;
        }
        internal static void LevelLoaded() => levelLoadTime = time;
        internal static void Reset()
        {
            timeScale = 1f; fixedDeltaTime = 0.02f;
            time = unscaledTime = realtimeSinceStartup = frameDelta = levelLoadTime = 0f; frameCount = 0;
        }
    }

    public static class Debug
    {
        /// <summary>
        /// Always true here; in Unity it is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild => true;
        public static void Log(object message) => Console.WriteLine(message);
        /// <summary>
        /// The context object is ignored here; Unity uses it to highlight that object in the
        /// editor.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e);
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        /// <summary>
        /// DrawLine and DrawRay do nothing here; in Unity they draw lines in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 a, Vector3 b, Color c = default, float duration = 0f) { }
        public static void DrawRay(Vector3 a, Vector3 d, Color c = default, float duration = 0f) { }
    }
}
