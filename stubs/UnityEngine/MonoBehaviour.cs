// Stand-in for the Unity engine (UnityEngine): MonoBehaviour messages, coroutines and the player's
// frame loop. Not Unity: messages are found by name through reflection, as Unity does.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class YieldInstruction { }
    public class CustomYieldInstruction : YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public class WaitForEndOfFrame : YieldInstruction { }

    public class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal object waitingFor;
        internal float resumeAt;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; stack.Push(routine); }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, startPending;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        public static void print(object message) { Debug.Log(message); }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Starts even on an inactive game object in this stub; Unity refuses with an error
            // there.
            var co = new Coroutine(this, routine);
            coroutines.Add(co);
            Player.Step(co);
            return co;
        }
        public void StopCoroutine(IEnumerator routine) { coroutines.RemoveAll(c => { if (c.routine == routine) c.done = true; return c.done; }); }
        public void StopCoroutine(Coroutine co) { if (co == null) return; co.done = true; coroutines.Remove(co); }
        public void StopAllCoroutines() { foreach (var c in coroutines) c.done = true; coroutines.Clear(); }

        internal void Activated()
        {
            if (!awoken) { awoken = true; Player.Call(this, "Awake"); }
            if (!enabled || !gameObject.activeInHierarchy) return;
            Player.Call(this, "OnEnable");
            if (!started && !startPending) { startPending = true; Player.pendingStart.Add(this); }
        }
        internal void Disabled() { Player.Call(this, "OnDisable"); }
        internal void Deactivated()
        {
            if (enabled && awoken) Player.Call(this, "OnDisable");
            StopAllCoroutines();
        }
        internal void Destroyed() { if (awoken) Player.Call(this, "OnDestroy"); destroyed = true; }
    }

    /// <summary>The player: runs the frame loop, dispatches messages and coroutines. Host API, not Unity's.</summary>
    public static class Player
    {
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
        static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
        internal static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        public static int frameCount;

        /// <summary>Runs an action on the frame loop (from any thread), as Unity's main thread would.</summary>
        public static void Post(Action a) { posted.Enqueue(a); }

        static MethodInfo Find(Type t, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((t, name), out var m)) return m;
                for (var k = t; k != null && m == null; k = k.BaseType)
                    m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
                return cache[(t, name)] = m;
            }
        }
        internal static bool HasMessage(MonoBehaviour mb, string name) { return Find(mb.GetType(), name) != null; }

        internal static void Call(MonoBehaviour mb, string name)
        {
            var m = Find(mb.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(mb, null);
                if (r is IEnumerator e && name == "Start") mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException); }
        }

        internal static void Step(Coroutine co)
        {
            while (!co.done)
            {
                bool moved;
                try { moved = co.stack.Peek().MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.done = true; break; }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { co.done = true; break; }
                    continue;
                }
                var y = co.stack.Peek().Current;
                if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
                co.waitingFor = y;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                if (y is WaitForEndOfFrame) endOfFrame.Add(co);
                return;
            }
            co.owner.coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingFor)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt;
                case WaitForEndOfFrame _: return false;
                case WWW w: return w.isDone;
                case Coroutine c: return c.done;
                default: return true;
            }
        }

        /// <summary>One frame: posted results, Start, Update, coroutines, OnGUI, end of frame.</summary>
        public static void Tick()
        {
            frameCount++;
            Time.Advance();
            // What is posted while these run waits for the next frame.
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--)
                try { a(); } catch (Exception ex) { Debug.LogException(ex); }
            var starting = pendingStart.ToArray();
            pendingStart.Clear();
            foreach (var mb in starting)
            {
                mb.startPending = false;
                if (mb.destroyed || mb.started) continue;
                if (!mb.isActiveAndEnabled) { continue; }
                mb.started = true;
                Call(mb, "Start");
            }
            var live = Live();
            // No FixedUpdate or LateUpdate is sent in this stub, unlike Unity, which calls both
            // every frame.
            foreach (var mb in live) if (mb.started && mb.isActiveAndEnabled) Call(mb, "Update");
            foreach (var mb in live)
                foreach (var co in mb.coroutines.ToArray())
                    if (!co.done && !(co.waitingFor is WaitForEndOfFrame) && Ready(co)) Step(co);
            // OnGUI is called once a frame here; Unity calls it once for each GUI event, often
            // several times a frame.
            foreach (var mb in Live()) if (mb.started && mb.isActiveAndEnabled) Call(mb, "OnGUI");
            var eof = endOfFrame.ToArray();
            endOfFrame.Clear();
            foreach (var co in eof) if (!co.done) Step(co);
        }

        static List<MonoBehaviour> Live()
        {
            return GameObject.all.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        }

        /// <summary>Runs frames about 30 a second until the condition holds or the time is up.</summary>
        public static bool RunUntil(Func<bool> done, double seconds = 10)
        {
            var end = clock.Elapsed.TotalSeconds + seconds;
            while (true)
            {
                Tick();
                if (done()) return true;
                if (clock.Elapsed.TotalSeconds > end) return false;
                System.Threading.Thread.Sleep(33);
            }
        }

        /// <summary>Drops every object, as when the player quits; used between separate runs in one process.</summary>
        public static void Reset()
        {
            foreach (var go in GameObject.all.Where(g => g.transform.parent == null).ToArray()) go.DestroyTree();
            GameObject.all.Clear();
            pendingStart.Clear();
            endOfFrame.Clear();
            while (posted.TryDequeue(out _)) { }
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static int frameCount { get { return Player.frameCount; } }
        internal static void Advance()
        {
            float now = (float)Player.clock.Elapsed.TotalSeconds;
            deltaTime = now - time;
            time = now;
        }
    }
}
