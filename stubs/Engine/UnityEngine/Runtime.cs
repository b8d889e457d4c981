// Stand-in for the engine's player loop, coroutine scheduler and scene loading (engine not available here).
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static string activeScene = "";
        static string pendingScene;
        static int deferred, frame;
        static bool inFrame;

        public static event Action OnFrame;

        public static void Install() => SynchronizationContext.SetSynchronizationContext(new FrameContext());
        public static void Post(Action a) => posted.Enqueue(a);
        public static void RegisterScene(string name, Action build) => scenes[name] = build;

        // Turns a host-made object into a prefab: not live, gets no messages, found by no scene query.
        public static void MakeAsset(GameObject go)
        {
            go.eAsset = true;
            live.Remove(go);
            foreach (Transform child in go.transform.eChildren) MakeAsset(child.gameObject);
        }

        // Runs build with Awake/OnEnable deferred until it returns (as scene data is deserialized before Awake);
        // then they run in creation order for active objects. Scene builders run this way.
        public static void Deferred(Action build)
        {
            deferred++;
            try { build(); }
            catch (Exception e) { LogException(e); }
            finally { deferred--; }
            if (deferred > 0) return;
            foreach (GameObject go in live.ToArray())
                foreach (Component c in go.eComponents.ToArray()) Refresh(c);
        }

        public static void Frame()
        {
            inFrame = true;
            try
            {
                // Start is invoked like any other message, so a Start declared as IEnumerator
                // never runs its body, whereas Unity runs it as a coroutine.
                foreach (Component c in Snapshot())
                    if (c.eOn && !c.eStarted) { c.eStarted = true; Send(c, "Start"); }
                // FixedUpdate runs exactly once per frame here, whereas Unity runs it zero or more
                // times per frame on a fixed time step. Coroutines also resume only after
                // LateUpdate, whereas Unity resumes a yield null before LateUpdate.
                Each("FixedUpdate");
                Each("Update");
                Each("LateUpdate");
                StepCoroutines();
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out Action a); n--)
                    try { a(); } catch (Exception e) { LogException(e); }
                try { OnFrame?.Invoke(); } catch (Exception e) { LogException(e); }
                ProcessDestroy();
            }
            finally { inFrame = false; }
            if (pendingScene != null) { string s = pendingScene; pendingScene = null; LoadNow(s); }
            Input.EndFrame();
            frame++;
            Time.now += Time.deltaTime;
        }

        static List<Component> Snapshot()
        {
            var list = new List<Component>();
            foreach (GameObject go in live) list.AddRange(go.eComponents);
            return list;
        }

        static void Each(string message)
        {
            foreach (Component c in Snapshot()) if (c.eOn && c.eStarted) Send(c, message);
        }

        internal static void Send(Component c, string message)
        {
            Type type = c.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null; t = t.BaseType)
                    m = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, null); }
            catch (TargetInvocationException e) { LogException(e.InnerException); }
        }

        // Printed like the engine does: type, message and the game's stack (reflection frames left out).
        internal static void LogException(Exception e)
        {
            var frames = Array.FindAll((e.StackTrace ?? "").Split('\n'), l => !l.Contains("System.Reflection.") && !l.Contains("InvokeStub_"));
            Debug.LogError($"{e.GetType().Name}: {e.Message}\n{string.Join("\n", frames)}");
        }

        // Brings a component's Awake/OnEnable/OnDisable up to date with its enabled and active state.
        internal static void Refresh(Component c)
        {
            if (deferred > 0 || c.eDestroyed || !c.gameObject.live) return;
            bool active = c.gameObject.activeInHierarchy;
            if (active && !c.eAwoken) { c.eAwoken = true; Send(c, "Awake"); }
            bool on = !c.eDestroyed && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
            if (on == c.eOn) return;
            c.eOn = on;
            if (!c.gameObject.activeInHierarchy) coroutines.ForEach(co => { if (co.owner == c) co.done = true; });
            Send(c, on ? "OnEnable" : "OnDisable");
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.eComponents.ToArray()) Refresh(c);
            foreach (Transform child in go.transform.eChildren.ToArray()) RefreshTree(child.gameObject);
        }

        internal static void QueueDestroy(Object o) { if (!toDestroy.Contains(o)) toDestroy.Add(o); }

        static void ProcessDestroy()
        {
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        static void DestroyNow(Object o)
        {
            // Destroying a Transform does nothing here and gives no message, whereas Unity logs an
            // error that a Transform component can't be destroyed.
            if (o.eDestroyed) return;
            if (o is GameObject go)
            {
                Disable(go);
                Kill(go);
                go.transform.eParent?.eChildren.Remove(go.transform);
            }
            else if (o is Component c && !(c is Transform))
            {
                if (c.eOn) { c.eOn = false; Send(c, "OnDisable"); }
                if (c.eAwoken) Send(c, "OnDestroy");
                c.eDestroyed = true;
                c.gameObject.eComponents.Remove(c);
            }
            else if (!(o is Component)) o.eDestroyed = true;
        }

        static void Disable(GameObject go)
        {
            foreach (Component c in go.eComponents.ToArray())
                if (c.eOn) { c.eOn = false; Send(c, "OnDisable"); }
            foreach (Transform child in go.transform.eChildren.ToArray()) Disable(child.gameObject);
        }

        static void Kill(GameObject go)
        {
            foreach (Component c in go.eComponents.ToArray())
            {
                if (c.eAwoken) Send(c, "OnDestroy");
                c.eDestroyed = true;
            }
            foreach (Transform child in go.transform.eChildren.ToArray()) Kill(child.gameObject);
            go.eDestroyed = true;
            live.Remove(go);
        }

        // Ends every live object, kept ones too, so the host can start a new run in the same process.
        public static void Reset()
        {
            foreach (GameObject go in live.ToArray())
                if (!go.eDestroyed && go.transform.parent == null) DestroyNow(go);
            ProcessDestroy();
            coroutines.Clear();
            activeScene = "";
        }

        internal static void LoadScene(string name)
        {
            if (inFrame) pendingScene = name;
            else LoadNow(name);
        }

        static void LoadNow(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError($"Scene '{name}' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            foreach (GameObject go in live.ToArray())
                if (!go.eDestroyed && go.transform.parent == null && !go.eKeep) DestroyNow(go);
            ProcessDestroy();
            activeScene = name;
            Deferred(build);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            Step(co);
            if (!co.done) coroutines.Add(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines) if (co.owner == owner) co.done = true;
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.lastStep == frame) continue;
                if (co.owner.eDestroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                // A yielded Coroutine or IEnumerator counts as ready at once, so the outer routine
                // resumes next frame without waiting, and a yielded IEnumerator is never run at
                // all. Unity waits for a yielded coroutine to finish and runs a yielded
                // IEnumerator as a nested coroutine.
                bool ready = co.wait switch
                {
                    WaitForSeconds w => Time.now + 1e-6 >= co.until,
                    AsyncOperation op => op.isDone,
                    _ => true,
                };
                if (ready) Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        static void Step(Coroutine co)
        {
            co.lastStep = inFrame ? frame : frame - 1;
            try
            {
                if (!co.routine.MoveNext()) { co.done = true; return; }
                co.wait = co.routine.Current;
                if (co.wait is WaitForSeconds w) co.until = Time.now + w.seconds;
            }
            catch (Exception e) { LogException(e); co.done = true; }
        }

        sealed class FrameContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => EngineLoop.Post(() => d(state));
            /// <summary>
            /// Send runs the callback at once on the calling thread, whereas Unity's context, when
            /// called from another thread, queues the callback to the main thread and waits for it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state) => d(state);
            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public class YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal double until;
        internal int lastStep;
        internal bool done;
    }
}
