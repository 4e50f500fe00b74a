// Stand-in for Unity: MonoBehaviour, coroutines and the player loop. `EngineDriver` is the stand-in's own frame
// driver: the start and the tests call EngineDriver.Frame / EngineDriver.RunUntil to run frames as the engine would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public partial class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal readonly List<EngineDriver.Invocation> invokes = new List<EngineDriver.Invocation>();
        public bool useGUILayout = true;

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var c = new Coroutine(this, routine);
            coroutines.Add(c);
            c.Step();
            return c;
        }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = EngineDriver.FindMethod(GetType(), methodName, value == null ? 0 : 1) ?? EngineDriver.FindMethod(GetType(), methodName, 1);
            var r = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            var c = StartCoroutine(r);
            c.methodName = methodName;
            return c;
        }
        public void StopCoroutine(IEnumerator routine) { foreach (var c in coroutines.Where(c => c.root == routine).ToList()) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in coroutines.Where(c => c.methodName == methodName).ToList()) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in coroutines.ToList()) c.Stop(); }

        public void Invoke(string methodName, float time) { invokes.Add(new EngineDriver.Invocation { method = methodName, at = Time.time + time, repeat = -1f }); }
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            invokes.Add(new EngineDriver.Invocation { method = methodName, at = Time.time + time, repeat = repeatRate });
        }
        public void CancelInvoke() { invokes.Clear(); }
        public void CancelInvoke(string methodName) { invokes.RemoveAll(i => i.method == methodName); }
        public bool IsInvoking() { return invokes.Count > 0; }
        public bool IsInvoking(string methodName) { return invokes.Any(i => i.method == methodName); }
    }

    public partial class YieldInstruction { }
    public sealed partial class WaitForEndOfFrame : YieldInstruction { }
    public sealed partial class WaitForFixedUpdate : YieldInstruction { }
    public sealed partial class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public abstract partial class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }
    public partial class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < until; } }
    }
    public sealed partial class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed partial class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }
    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get { return isDone ? 1f : 0.9f; } }
        public bool allowSceneActivation = true;
        public int priority;
        public event Action<AsyncOperation> completed;
        internal void Complete() { isDone = true; completed?.Invoke(this); }
    }

    public sealed partial class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly IEnumerator root;
        internal string methodName;
        Func<bool> wait;
        internal bool done, endOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; root = routine; stack.Push(routine); }
        internal void Stop() { done = true; owner.coroutines.Remove(this); }
        internal bool Ready { get { return !endOfFrame && (wait == null || !wait()); } }

        internal void Step()
        {
            wait = null;
            endOfFrame = false;
            while (!done && stack.Count > 0)
            {
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { stack.Push(nested); continue; }
                if (y is WaitForEndOfFrame) endOfFrame = true;
                else wait = WaitFor(y);
                return;
            }
            if (!done) Stop();
        }

        static Func<bool> WaitFor(object y)
        {
            int frame = Time.frameCount;
            switch (y)
            {
                case WaitForSeconds s: { float until = Time.time + s.seconds; return () => Time.time < until; }
                case CustomYieldInstruction c: return () => c.keepWaiting;
                case Coroutine c: return () => !c.done;
                case AsyncOperation a: return () => !a.isDone;
                default: return () => Time.frameCount == frame;
            }
        }
    }

    public static partial class EngineDriver
    {
        internal class Invocation { public string method; public float at, repeat; }
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<KeyValuePair<float, Object>> delayedDestroy = new List<KeyValuePair<float, Object>>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        /// <summary>The frame rate the driver uses when a caller does not give a delta time.</summary>
        public static float defaultDeltaTime = 1f / 30f;

        /// <summary>Quits as the player does (OnApplicationQuit, then every object destroyed) and forgets the scene
        /// and the time: a fresh engine, with the saves kept (tests call it first).</summary>
        public static void Reset()
        {
            foreach (var b in Live()) if (b.awoken) Call(b, "OnApplicationQuit");
            foreach (var g in GameObject.all.Where(g => g.transform.parent == null).ToList()) DestroyNow(g);
            foreach (var g in GameObject.all) g.destroyed = true;
            foreach (var b in behaviours) b.destroyed = true;
            GameObject.all.Clear(); behaviours.Clear(); destroyQueue.Clear(); delayedDestroy.Clear();
            Time.Reset();
            SceneManagement.SceneManager.Reset();
            PlayerPrefs.Reload();
        }

        /// <summary>Runs one frame: Start, FixedUpdate, Update, invokes, coroutines, LateUpdate, destroys, scene loads.</summary>
        public static void Frame() { Frame(defaultDeltaTime); }
        public static void Frame(float deltaTime)
        {
            WWW.WaitInFlight();
            Time.Advance(deltaTime);
            foreach (var b in Live()) if (!b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            foreach (var b in Live()) if (b.isActiveAndEnabled && b.started) Call(b, "FixedUpdate");
            foreach (var b in Live()) if (b.isActiveAndEnabled && b.started) Call(b, "Update");
            foreach (var b in Live())
            {
                if (!b.gameObject.activeInHierarchy) continue;
                foreach (var i in b.invokes.ToList())
                {
                    if (i.at > Time.time || b.destroyed || !b.invokes.Contains(i)) continue;
                    if (i.repeat > 0f) i.at += i.repeat; else b.invokes.Remove(i);
                    Call(b, i.method);
                }
            }
            foreach (var b in Live())
                foreach (var c in b.coroutines.ToList())
                    if (!c.done && !b.destroyed && c.Ready) c.Step();
            foreach (var b in Live()) if (b.isActiveAndEnabled && b.started) Call(b, "LateUpdate");
            var atEnd = Live().SelectMany(b => b.coroutines).Where(c => c.endOfFrame).ToList();
            foreach (var c in atEnd) if (!c.done) c.Step();
            Input.EndFrame();
            EndOfFrame();
        }

        /// <summary>Runs frames until the condition holds; false if it still does not after maxFrames.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 3000, float deltaTime = -1f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame(deltaTime < 0f ? defaultDeltaTime : deltaTime);
            }
            return condition();
        }

        /// <summary>Runs frames for the given seconds of game time (of the frames' own time while the game is paused).</summary>
        public static void RunFor(float seconds, float deltaTime = -1f)
        {
            float end = Time.time + seconds, unscaledEnd = Time.unscaledTime + seconds;
            while (Time.time < end && (Time.timeScale > 0f || Time.unscaledTime < unscaledEnd)) Frame(deltaTime < 0f ? defaultDeltaTime : deltaTime);
        }

        static List<MonoBehaviour> Live() { behaviours.RemoveAll(b => b.destroyed); return behaviours.ToList(); }

        internal static void EndOfFrame()
        {
            foreach (var d in delayedDestroy.Where(d => d.Key <= Time.time).ToList()) { delayedDestroy.Remove(d); destroyQueue.Add(d.Value); }
            while (destroyQueue.Count > 0)
            {
                var o = destroyQueue[0]; destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            SceneManagement.SceneManager.LoadPending();
        }

        internal static void Added(Component c)
        {
            if (!(c is MonoBehaviour b)) return;
            behaviours.Add(b);
            if (b.gameObject.activeInHierarchy) Activate(b);
        }

        static void Activate(MonoBehaviour b)
        {
            if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
            if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Call(b, "OnEnable");
        }

        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (var g in Affected(go).ToList())
                foreach (var b in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (b.destroyed) continue;
                    if (nowActive) Activate(b);
                    else
                    {
                        if (b.enabled && b.awoken) Call(b, "OnDisable");
                        foreach (var c in b.coroutines.ToList()) c.Stop();
                    }
                }
        }

        // The object itself (whose own flag just changed) and the descendants reached through active children only.
        static IEnumerable<GameObject> Affected(GameObject go)
        {
            yield return go;
            foreach (Transform c in go.transform)
                if (c.gameObject.activeSelf) foreach (var g in Affected(c.gameObject)) yield return g;
        }

        /// <summary>The player leaves the app (true) or comes back to it (false): as Unity does, OnApplicationPause(paused)
        /// goes to every script that has woken up on an active object.</summary>
        public static void ApplicationPause(bool paused)
        {
            foreach (var b in Live().Where(b => b.awoken && b.gameObject.activeInHierarchy))
                Message(b, "OnApplicationPause", paused);
        }

        internal static void EnabledChanged(MonoBehaviour b, bool enabled)
        {
            if (enabled) Activate(b);
            else if (b.awoken) Call(b, "OnDisable");
        }

        internal static void DestroyNow(Object o)
        {
            if (ReferenceEquals(o, null) || o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c);
                go.transform.SetParent(null, false);
                go.destroyed = true;
                GameObject.all.Remove(go);
            }
            else if (o is Transform t) DestroyNow(t.gameObject);
            else if (o is Component c) { DestroyComponent(c); c.gameObject.components.Remove(c); }
            else o.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour b)
            {
                if (b.awoken && b.enabled && b.gameObject.activeInHierarchy) Call(b, "OnDisable");
                foreach (var co in b.coroutines.ToList()) co.Stop();
                b.invokes.Clear();
                if (b.awoken) Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static MethodInfo FindMethod(Type type, string name, int parameters)
        {
            var key = (type, name, parameters);
            if (methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == parameters && !x.IsGenericMethod);
                if (m != null) break;
            }
            methods[key] = m;
            return m;
        }

        /// <summary>Calls a message method (no argument) if the script has it; an IEnumerator result runs as a coroutine.</summary>
        internal static void Call(MonoBehaviour b, string name)
        {
            var m = FindMethod(b.GetType(), name, 0);
            if (m == null) return;
            Run(b, m, null);
        }

        internal static bool Message(MonoBehaviour b, string name, object value)
        {
            var m = value != null ? FindMethod(b.GetType(), name, 1) ?? FindMethod(b.GetType(), name, 0) : FindMethod(b.GetType(), name, 0) ?? FindMethod(b.GetType(), name, 1);
            if (m == null) return false;
            var ps = m.GetParameters();
            Run(b, m, ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
            return true;
        }

        static void Run(MonoBehaviour b, MethodInfo m, object[] args)
        {
            object r;
            try { r = m.Invoke(b, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return; }
            if (r is IEnumerator e2) b.StartCoroutine(e2);
        }
    }
}
