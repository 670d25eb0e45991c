// Stand-in for the Unity engine (UnityEngine): plain replacement, renders nothing; the host API Engine (player loop, prefabs, reset, scene dump), Time and coroutines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        internal static double timeD;
        internal static bool inFixed;
        static float fixedDelta = 0.02f;

        /// <summary>
        /// Reads the frame clock even inside FixedUpdate, where Unity returns Time.fixedTime
        /// instead. Step has already added FrameTime before the fixed loop runs.
        /// </summary>
        public static float time => (float)timeD;
        public static float deltaTime => inFixed ? fixedDelta : Engine.FrameTime;
        public static float fixedDeltaTime { get => fixedDelta; set => fixedDelta = value; }
        public static int frameCount { get; internal set; }

        internal static void Reset() { timeD = 0; inFixed = false; fixedDelta = 0.02f; frameCount = 0; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done, timed;
        internal object waitFor;
        internal double wakeTime;
        internal int yieldFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    /// <summary>
    /// In Unity, CustomYieldInstruction implements IEnumerator. This class only declares
    /// keepWaiting, so it cannot be iterated, and the coroutine runner here polls keepWaiting
    /// directly.
    /// </summary>
    public abstract class CustomYieldInstruction
    {
        public abstract bool keepWaiting { get; }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public static class Engine
    {
        /// <summary>Seconds per frame: Time.deltaTime of every Step. Default 0.04.</summary>
        public static float FrameTime { get; set; } = 0.04f;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, double due)> pendingDestroy = new List<(Object, double)>();
        internal static int suspend;
        static double fixedAcc;

        /// <summary>An asset object outside the scene: not found, not run, not dumped; Instantiate makes scene copies.</summary>
        public static GameObject CreatePrefab(string name) => new GameObject(name) { prefabRoot = true };

        public static void Run(int frames) { for (int i = 0; i < frames; i++) Step(); }

        public static void Step()
        {
            Time.frameCount++;
            Time.timeD += FrameTime;
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.isOn && !b.started) { b.started = true; Call(b, "Start"); }
            fixedAcc += FrameTime;
            while (fixedAcc + 1e-6 >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAcc -= Time.fixedDeltaTime;
                Time.inFixed = true;
                try { Each("FixedUpdate"); } finally { Time.inFixed = false; }
                Physics.CheckTriggers();
            }
            Input.FrameUpdate();
            Each("Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.owner.go.Live && Ready(c)) Advance(c);
            Each("LateUpdate");
            GUI.buttons.Clear();
            // OnGUI runs once per Step here, while Unity may call it several times in a frame,
            // once for each GUI event such as layout and repaint.
            Each("OnGUI");
            for (int round = 0; round < 100; round++)
            {
                var due = pendingDestroy.Where(p => p.due <= Time.timeD + 1e-5).ToList();
                if (due.Count == 0) break;
                pendingDestroy.RemoveAll(p => p.due <= Time.timeD + 1e-5);
                foreach (var p in due) DestroyNow(p.obj);
            }
            objects.RemoveAll(g => g.destroyed);
            behaviours.RemoveAll(b => b.destroyed);
        }

        static void Each(string method)
        {
            foreach (var b in behaviours.ToArray())
                if (!b.destroyed && b.isOn && b.started) Call(b, method);
        }

        /// <summary>Destroys everything (prefabs too) and restores Time, Input, Screen and the loop to their defaults.</summary>
        public static void Reset()
        {
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parentField == null) DestroyNow(g);
            objects.Clear(); behaviours.Clear(); coroutines.Clear(); pendingDestroy.Clear();
            suspend = 0; fixedAcc = 0; FrameTime = 0.04f;
            Time.Reset(); Input.Reset(); Screen.Reset(); Physics.Reset(); Resources.Reset();
            Mesh.ResetPrimitives(); Material.ResetDefaults(); GUI.buttons.Clear();
        }

        // ---- script calls ----
        static readonly Dictionary<(Type, string), MethodInfo[]> methodCache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Methods(Type type, string name)
        {
            if (methodCache.TryGetValue((type, name), out var ms)) return ms;
            var list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition()))
                        list.Add(m);
            return methodCache[(type, name)] = list.ToArray();
        }

        // Calls the method of that name (any visibility, inherited too); exceptions are logged, as in Unity.
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false)
        {
            MethodInfo pick = null;
            foreach (var m in Methods(mb.GetType(), name))
            {
                var ps = m.GetParameters();
                if (ps.Length == 0 && pick == null) pick = m;
                if (hasArg && ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) { pick = m; break; }
            }
            if (pick == null) return false;
            try
            {
                object r = pick.Invoke(mb, BindingFlags.DoNotWrapExceptions, null, pick.GetParameters().Length == 1 ? new[] { arg } : null, null);
                if (r is IEnumerator e && mb.go.Live) StartCoroutine(mb, e);
            }
            catch (Exception e) { Debug.LogException(e, mb); }
            return true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            owner.running++;
            Advance(c);
            return c;
        }

        static bool Ready(Coroutine c)
        {
            if (Time.frameCount <= c.yieldFrame) return false;
            switch (c.waitFor)
            {
                case Coroutine o: return o.done;
                case CustomYieldInstruction cy:
                    try { return !cy.keepWaiting; }
                    catch (Exception e) { Debug.LogException(e, c.owner); Finish(c, false); return false; }
            }
            return !c.timed || Time.timeD + 1e-5 >= c.wakeTime;
        }

        static void Advance(Coroutine c)
        {
            for (;;)
            {
                bool more;
                try { more = c.routine.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, c.owner); more = false; }
                if (c.done) return;
                if (!more) { Finish(c, true); return; }
                object y = c.routine.Current;
                c.waitFor = null; c.timed = false; c.yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w) { c.timed = true; c.wakeTime = Time.timeD + w.seconds; }
                else if (y is CustomYieldInstruction) c.waitFor = y;
                else if (y is Coroutine o) { if (o.done) continue; c.waitFor = o; }
                else if (y is IEnumerator e) { var n = StartCoroutine(c.owner, e); if (n.done) continue; c.waitFor = n; }
                return;
            }
        }

        static void Finish(Coroutine c, bool resumeWaiters)
        {
            if (c.done) return;
            c.done = true;
            coroutines.Remove(c);
            c.owner.running--;
            if (resumeWaiters)
                foreach (var w in coroutines.ToArray())
                    if (w.waitFor == c && !w.done) Advance(w);
        }

        internal static void StopCoroutines(MonoBehaviour owner, object which)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == owner && (which == null || which == c || which == c.routine)) Finish(c, false);
        }

        // ---- destruction ----
        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj) pendingDestroy.Add((obj, Time.timeD + t));
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject g)
            {
                var nodes = new List<GameObject>();
                void Collect(GameObject n) { nodes.Add(n); foreach (var ch in n.transform.children) Collect(ch.go); }
                Collect(g);
                foreach (var n in nodes)
                    foreach (var mb in n.comps.OfType<MonoBehaviour>().ToArray())
                        if (mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
                foreach (var n in nodes)
                    foreach (var mb in n.comps.OfType<MonoBehaviour>().ToArray())
                    {
                        StopCoroutines(mb, null);
                        if (mb.awoken) Call(mb, "OnDestroy");
                    }
                g.transform.parentField?.children.Remove(g.transform);
                g.transform.parentField = null;
                foreach (var n in nodes) { n.destroyed = true; foreach (var c in n.comps) c.destroyed = true; }
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (mb.isOn) { mb.isOn = false; Call(mb, "OnDisable"); }
                    StopCoroutines(mb, null);
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.go.comps.Remove(c);
                c.destroyed = true;
            }
            else o.destroyed = true;
        }

        // ---- scene dump ----
        internal static string F(float v)
        {
            double d = Math.Round(v, 3);
            return (d == 0 ? 0 : d).ToString("F3", CultureInfo.InvariantCulture);
        }
        internal static string V(Vector3 v) => "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
        internal static string Q(string s) => "\"" + (s ?? "").Replace("\\", "\\\\").Replace("\n", "\\n").Replace("\"", "\\\"") + "\"";
        static string Angles(Vector3 e)
        {
            float A(float a) { double r = Math.Round(a, 3); return (float)(r >= 360 ? r - 360 : r); }
            return V(new Vector3(A(e.x), A(e.y), A(e.z)));
        }

        /// <summary>Text in place of a rendered frame: every scene object with its pose and what its components show.</summary>
        public static string DumpScene()
        {
            var sb = new StringBuilder();
            void Dump(GameObject g, string path)
            {
                Transform t = g.transform;
                sb.Append(path).Append(g.activeInHierarchy ? " active" : " inactive")
                  .Append(" pos=").Append(V(t.position)).Append(" rot=").Append(Angles(t.eulerAngles))
                  .Append(" scale=").Append(V(t.localScale)).Append('\n');
                foreach (var c in g.comps)
                {
                    string d = c.DumpDetail();
                    if (d != null) foreach (var line in d.Split('\n')) sb.Append("  ").Append(line).Append('\n');
                }
                foreach (var ch in t.children) Dump(ch.go, path + "/" + ch.go.name);
            }
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.transform.parentField == null && !g.prefabRoot) Dump(g, g.name);
            if (GUI.buttons.Count > 0) sb.Append("GUI\n").Append(string.Join("\n", GUI.buttons)).Append('\n');
            return sb.ToString();
        }
    }
}
