// Stand-in for the Unity engine (UnityEngine): the frame loop and lifecycle (Engine), Time, coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static readonly List<Action<float>> FixedStepHooks = new List<Action<float>>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Action> nextFrame = new List<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        // Runs at the start of the next frame (async loads complete there).
        internal static void Later(Action a) => nextFrame.Add(a);

        public static void Frame(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            Input.BeginFrame();
            var later = nextFrame.ToArray();
            nextFrame.Clear();
            foreach (var a in later) Guard(a);
            Each("Start");
            // FixedUpdate and the fixed-step hooks run exactly once per frame with the frame's
            // delta, unlike Unity, which runs the fixed step zero or more times per frame at the
            // fixedDeltaTime interval.
            Each("FixedUpdate");
            foreach (var h in FixedStepHooks.ToArray()) Guard(() => h(deltaTime));
            Each("Start");
            Each("Update");
            RunCoroutines(false);
            Each("LateUpdate");
            Each("OnGUI");
            RunCoroutines(true);
            while (pendingDestroy.Count > 0)
            {
                var d = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (var o in d) DestroyNow(o);
            }
            Input.EndFrame();
        }

        public static void Reset()
        {
            foreach (var go in GameObject.all.ToArray())
                if (go && go.transform.parent == null) DestroyNow(go);
            GameObject.all.Clear();
            pendingDestroy.Clear();
            coroutines.Clear();
            nextFrame.Clear();
            // Registered assets go too, so a prefab that game code cached in a static reads as null.
            foreach (var a in Resources.assets.Values) DestroyNow(a);
            Resources.assets.Clear();
            AssetBundle.files.Clear();
            SceneManagement.SceneManager.Clear();
            Time.Reset();
            Input.Clear();
            Screen.Reset();
            Application.targetFrameRate = -1;
            Application.platform = RuntimePlatform.WindowsPlayer;
            Cursor.visible = true;
        }

        // Resources/AssetBundle registration: a GameObject tree leaves the live world and becomes a prefab.
        internal static void MakeAsset(Object o)
        {
            if (!(o is GameObject go) || go.transform.parent != null) return;
            if (go.activeInHierarchy) Deactivate(go);
            go.asset = true;
            foreach (var c in go.GetComponentsInChildren<Transform>(true)) GameObject.all.Remove(c.gameObject);
        }

        static void Guard(Action a)
        {
            try { a(); } catch (Exception e) { Debug.LogException(e); }
        }

        // Start runs once for enabled components before their first update; the others need Start done.
        static void Each(string message)
        {
            foreach (var go in GameObject.all.ToArray())
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (c.destroyed || !c.on) continue;
                    if (message == "Start") { if (!c.started) { c.started = true; Send(c, "Start"); } }
                    else if (c.started) Send(c, message);
                }
            }
        }

        // Calls a parameterless lifecycle method found on the runtime type or a base (any access level).
        internal static void Send(object target, string method)
        {
            var t = target.GetType();
            if (!methods.TryGetValue((t, method), out var m))
            {
                for (var b = t; b != null && m == null; b = b.BaseType)
                    m = b.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(t, method)] = m;
            }
            if (m == null) return;
            try
            {
                var r = m.Invoke(target, null);
                // Any lifecycle method that returns an IEnumerator becomes a coroutine here,
                // whereas Unity allows that for Start but not for Awake or Update.
                if (r is IEnumerator e && target is MonoBehaviour mb) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // First activation: OnValidate then Awake; then OnEnable when enabled.
        internal static void Wake(Component c)
        {
            // OnValidate runs here on every first activation, before Awake, while Unity calls it
            // only in the editor.
            if (!c.awoken) { c.awoken = true; Send(c, "OnValidate"); Send(c, "Awake"); }
            if (!c.destroyed && !c.on && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b._enabled)) { c.on = true; Send(c, "OnEnable"); }
        }

        internal static void Disable(Component c)
        {
            if (c.on) { c.on = false; Send(c, "OnDisable"); }
        }

        internal static void Activate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!c.destroyed) Wake(c);
            }
            foreach (var ch in go.transform.children.ToArray())
                if (go.activeInHierarchy && ch.gameObject._activeSelf) Activate(ch.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                Disable(c);
                if (c is MonoBehaviour mb) StopAll(mb);
            }
            foreach (var ch in go.transform.children.ToArray())
                if (ch.gameObject._activeSelf) Deactivate(ch.gameObject);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                DestroyTree(go);
                var p = go.transform._parent;
                if (p != null) p.children.Remove(go.transform);
            }
            else if (o is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var c in go.components.ToArray()) DestroyComponent(c);
            foreach (var ch in go.transform.children.ToArray()) DestroyTree(ch.gameObject);
            go.destroyed = true;
            GameObject.all.Remove(go);
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            Disable(c);
            if (c is MonoBehaviour mb) StopAll(mb);
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner, routine = routine };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in coroutines) if (c.owner == owner) c.done = true;
        }

        // Runs the coroutine to its next yield; a yielded IEnumerator runs nested at once.
        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0) { c.done = true; return; }
                var top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more) { c.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator e2 && !(y is CustomYieldInstruction)) { c.stack.Push(e2); continue; }
                c.wait = y;
                c.frame = Time.frameCount;
                if (y is WaitForSeconds w) c.until = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c)
        {
            bool later = c.frame < Time.frameCount;
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return true;
                case Coroutine other: return other.done;
                case AsyncOperation op: return later && op.isDone;
                case WaitForSeconds _: return later && Time.time >= c.until;
                case CustomYieldInstruction y: return later && !y.keepWaiting;
                default: return later;
            }
        }

        // endOfFrame: only those waiting on WaitForEndOfFrame when the phase starts.
        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || (c.wait is WaitForEndOfFrame) != endOfFrame) continue;
                bool ready;
                try { ready = Ready(c); } catch (Exception e) { Debug.LogException(e); c.done = true; continue; }
                if (ready) Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            time += dt;
            // fixedDeltaTime is overwritten with each frame's step, and there is no time scale or
            // delta cap, so deltaTime and unscaledDeltaTime always match, unlike Unity.
            deltaTime = unscaledDeltaTime = fixedDeltaTime = dt;
            frameCount++;
        }
        internal static void Reset()
        {
            time = deltaTime = unscaledDeltaTime = 0;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal float until;
        internal bool done;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }
        internal void Done() => isDone = true;
    }
}
