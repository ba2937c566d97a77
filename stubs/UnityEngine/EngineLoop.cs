// Stand-in for the Unity engine: the player loop. The host (the example program or a test) calls
// Step to run one frame: Start, Update, coroutines, Invoke, LateUpdate, end-of-frame coroutines and
// pending Destroy calls, in the engine's order; 2D bodies move before Start and Update. Awake/OnEnable/OnDisable/OnDestroy follow activation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> s_objects = new List<GameObject>();
        private static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        private static readonly List<PendingInvoke> s_invokes = new List<PendingInvoke>();
        private static readonly List<KeyValuePair<float, Object>> s_destroys = new List<KeyValuePair<float, Object>>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> s_methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        private sealed class PendingInvoke
        {
            public MonoBehaviour target;
            public string method;
            public float time;
            public float repeat;
        }

        internal static void Register(GameObject go)
        {
            s_objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            return s_objects.Where(g => !g.m_destroyed).ToArray();
        }

        /// <summary>Destroys every object and clears time, coroutines and PlayerPrefs: a fresh scene.</summary>
        public static void Reset()
        {
            foreach (var go in s_objects.ToArray())
                if (!go.m_destroyed && go.transform.parent == null)
                    DestroyNow(go);
            s_objects.Clear();
            s_coroutines.Clear();
            s_invokes.Clear();
            s_destroys.Clear();
            Time.Reset();
            PlayerPrefs.DeleteAll();
        }

        /// <summary>Runs the given number of frames of deltaTime seconds each.</summary>
        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++)
                Step(deltaTime);
        }

        /// <summary>Runs frames until the given seconds of game time have passed.</summary>
        public static void RunFor(float seconds, float deltaTime = 1f / 60f)
        {
            float end = Time.time + seconds;
            while (Time.time < end - 1e-5f)
                Step(deltaTime);
        }

        public static void Step(float deltaTime = 1f / 60f)
        {
            Time.Advance(deltaTime);
            // Each body moves once per frame by the frame's deltaTime, ahead of Start and Update,
            // and no behaviour ever receives FixedUpdate; Unity instead steps 2D physics on a
            // fixed timestep, zero or more times a frame, and sends FixedUpdate on each of those
            // steps.
            foreach (var body in s_objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<Rigidbody2D>()).ToList())
                body.Simulate(deltaTime);
            var behaviours = ActiveBehaviours();
            foreach (var b in behaviours)
                if (!b.m_started && b.isActiveAndEnabled && b.m_awoken)
                {
                    b.m_started = true;
                    var result = Call(b, "Start");
                    if (result is IEnumerator routine && b is MonoBehaviour mb)
                        StartCoroutine(mb, routine);
                }
            foreach (var b in behaviours)
                if (b.isActiveAndEnabled && b.m_started)
                    Call(b, "Update");
            RunCoroutines(false);
            RunInvokes();
            foreach (var b in behaviours)
                if (b.isActiveAndEnabled && b.m_started)
                    Call(b, "LateUpdate");
            RunCoroutines(true);
            foreach (var pending in s_destroys.Where(d => d.Key <= Time.time).ToArray())
            {
                s_destroys.Remove(pending);
                DestroyNow(pending.Value);
            }
        }

        private static List<Behaviour> ActiveBehaviours()
        {
            return s_objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<Behaviour>()).ToList();
        }

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void PauseApplication(bool paused)
        {
            foreach (var b in ActiveBehaviours())
                b.GetType().GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(b, new object[] { paused });
        }

        private static object Call(Component target, string method)
        {
            var type = target.GetType();
            if (!s_methods.TryGetValue(type, out var methods))
            {
                methods = new Dictionary<string, MethodInfo>();
                for (var t = type; t != null && t != typeof(Object); t = t.BaseType)
                    foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (m.GetParameters().Length == 0 && !methods.ContainsKey(m.Name))
                            methods[m.Name] = m;
                s_methods[type] = methods;
            }
            if (!methods.TryGetValue(method, out var info))
                return null;
            try
            {
                return info.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Awaken(Component c)
        {
            if (c is Behaviour b)
            {
                if (!b.m_awoken)
                {
                    b.m_awoken = true;
                    Call(b, "Awake");
                }
                if (b.enabled && b.gameObject.activeInHierarchy && !b.m_enableCalled)
                    CallEnable(b);
            }
        }

        internal static void Activate(GameObject root, bool recursive = true)
        {
            var targets = recursive ? root.Descendants().ToList() : new List<GameObject> { root };
            foreach (var go in targets)
                if (go.activeInHierarchy)
                    foreach (var c in go.m_components.ToArray())
                        Awaken(c);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var b in go.m_components.OfType<Behaviour>().ToArray())
                if (b.m_enableCalled)
                    CallDisable(b);
            foreach (var mb in go.m_components.OfType<MonoBehaviour>())
                StopAllCoroutines(mb);
        }

        internal static void CallEnable(Behaviour b)
        {
            b.m_enableCalled = true;
            Call(b, "OnEnable");
        }

        internal static void CallDisable(Behaviour b)
        {
            b.m_enableCalled = false;
            Call(b, "OnDisable");
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj == null)
                return;
            // A delay of zero or less destroys at once, so the object compares equal to null on
            // the very next line; Unity's Destroy defers the destruction until after the current
            // frame's update loop, so the object stays usable until then.
            if (delay > 0f)
                s_destroys.Add(new KeyValuePair<float, Object>(Time.time + delay, obj));
            else
                DestroyNow(obj);
        }

        private static void DestroyNow(Object obj)
        {
            if (obj == null)
                return;
            if (obj is GameObject go)
            {
                foreach (var child in go.transform.m_children.ToArray())
                    DestroyNow(child.gameObject);
                if (go.activeInHierarchy)
                    Deactivate(go);
                foreach (var c in go.m_components.ToArray())
                    DestroyComponent(c);
                go.transform.m_parent?.m_children.Remove(go.transform);
                go.transform.m_parent = null;
                go.m_destroyed = true;
                s_objects.Remove(go);
            }
            else if (obj is Transform t)
            {
                DestroyNow(t.gameObject);
            }
            else if (obj is Component c)
            {
                if (c is Behaviour b && b.m_enableCalled)
                    CallDisable(b);
                DestroyComponent(c);
                c.gameObject.m_components.Remove(c);
            }
            else
            {
                obj.m_destroyed = true;
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopAllCoroutines(mb);
                CancelInvoke(mb, null);
            }
            if (c is Behaviour b && b.m_awoken)
                Call(c, "OnDestroy");
            c.m_destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            s_coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            if (co == null)
                return;
            co.done = true;
            s_coroutines.Remove(co);
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in s_coroutines.Where(c => c.owner == owner && c.root == routine).ToArray())
                StopCoroutine(co);
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in s_coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToArray())
                StopCoroutine(co);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.done || !s_coroutines.Contains(co))
                    continue;
                if (co.IsReady(endOfFrame))
                    Advance(co);
            }
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.done)
            {
                if (co.stack.Count == 0)
                {
                    StopCoroutine(co);
                    return;
                }
                var top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    StopCoroutine(co);
                    return;
                }
                if (co.done)
                    return;
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.Wait(current);
                return;
            }
        }

        internal static void Invoke(MonoBehaviour target, string method, float time, float repeat)
        {
            s_invokes.Add(new PendingInvoke { target = target, method = method, time = Time.time + time, repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            s_invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return s_invokes.Any(i => ReferenceEquals(i.target, target) && i.method == method);
        }

        private static void RunInvokes()
        {
            foreach (var pending in s_invokes.Where(i => i.time <= Time.time + 1e-5f).ToArray())
            {
                if (pending.repeat > 0f)
                    pending.time += pending.repeat;
                else
                    s_invokes.Remove(pending);
                if (pending.target != null && pending.target.isActiveAndEnabled)
                    Call(pending.target, pending.method);
            }
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        private object m_wait;
        private int m_waitFrame;
        private float m_waitUntil;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal void Wait(object instruction)
        {
            m_wait = instruction;
            m_waitFrame = Time.frameCount;
            if (instruction is WaitForSeconds seconds)
                m_waitUntil = Time.time + seconds.m_Seconds;
            else if (instruction is WaitForSecondsRealtime real)
                m_waitUntil = Time.realtimeSinceStartup + real.waitTime;
        }

        internal bool IsReady(bool endOfFrame)
        {
            if (m_wait is WaitForEndOfFrame)
                return endOfFrame;
            if (endOfFrame)
                return false;
            if (m_wait is WaitForSeconds)
                return Time.time >= m_waitUntil - 1e-5f;
            if (m_wait is WaitForSecondsRealtime)
                return Time.realtimeSinceStartup >= m_waitUntil - 1e-5f;
            if (m_wait is Coroutine other)
                return other.done;
            return Time.frameCount > m_waitFrame;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        public float waitTime;

        public WaitForSecondsRealtime(float time)
        {
            waitTime = time;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>Waits while keepWaiting is true; the loop asks once a frame.</summary>
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitUntil(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !m_predicate(); }
        }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_predicate;

        public WaitWhile(Func<bool> predicate)
        {
            m_predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return m_predicate(); }
        }
    }
}
