// Stand-in for Unity's player loop: frames, Time, the messages sent to MonoBehaviours, coroutines, Invoke and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // The one entry that runs frames; the host and the tests call it.
    public static class EngineLoop
    {
        // Runs one frame of that many seconds.
        public static void Tick(float seconds) { World.Tick(seconds); }

        // Runs frames of step seconds until that much game time has passed.
        public static void Run(float seconds, float step = 1f / 30f)
        {
            for (float t = 0; t < seconds - 1e-5f; t += step)
                Tick(Math.Min(step, seconds - t));
        }

        // Destroys every object and resets time, input and scene state (for tests).
        public static void Reset() { World.Reset(); }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float timeSinceLevelLoad { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    // Finds message methods by name, any access, declared in the class or a base, as Unity does.
    internal static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out MethodInfo found))
                return found;
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(flags))
                    if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition)
                    {
                        found = m;
                        if (m.GetParameters().Length == 0)
                            break;
                    }
            return cache[(type, name)] = found;
        }

        // Calls a message; an exception is logged as Unity does and does not stop the frame.
        internal static void Send(MonoBehaviour target, string name)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null || m.GetParameters().Length != 0)
                return;
            try
            {
                m.Invoke(target, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }

    internal static class World
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float due, int frame)> invokes = new List<(MonoBehaviour, string, float, int)>();
        private static readonly List<(Object obj, float due)> doomed = new List<(Object, float)>();
        private static int frame;

        internal static void Tick(float seconds)
        {
            frame++;
            SceneManager.CompletePending();
            Time.deltaTime = seconds;
            Time.time += seconds;
            Time.timeSinceLevelLoad += seconds;
            // realtimeSinceStartup advances by each frame's game seconds here, unlike Unity, where
            // it follows the real clock whatever the frame length.
            Time.realtimeSinceStartup += seconds;
            Input.BeginFrame();
            Physics.SendMouseDown();

            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.live && !b.started)
                {
                    b.started = true;
                    Messages.Send(b, "Start");
                }
            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.live && b.started)
                    Messages.Send(b, "Update");
            RunInvokes();
            StepCoroutines(false);
            foreach (MonoBehaviour b in LiveBehaviours())
                if (b.live && b.started)
                    Messages.Send(b, "LateUpdate");
            StepCoroutines(true);

            foreach (var d in doomed.ToArray())
                if (d.due <= Time.time)
                {
                    doomed.Remove(d);
                    DestroyNow(d.obj);
                }
            objects.RemoveAll(g => g.destroyed);
            coroutines.RemoveAll(c => c.done);
            Input.EndFrame();
        }

        internal static void Reset()
        {
            // Objects made while the others go (a singleton asked for in OnDisable) go as well.
            for (GameObject[] roots; (roots = objects.FindAll(g => !g.destroyed && g.transform.parent is null).ToArray()).Length > 0; )
                foreach (GameObject go in roots)
                    DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            invokes.Clear();
            doomed.Clear();
            frame = 0;
            Time.deltaTime = Time.time = Time.timeSinceLevelLoad = Time.realtimeSinceStartup = 0;
            SceneManager.Clear();
            Input.Clear();
            Resources.Clear();
        }

        // Single scene load: every root not kept with DontDestroyOnLoad goes.
        internal static void UnloadScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parent is null && !go.isAsset && !go.keepOnLoad)
                    DestroyNow(go);
            objects.RemoveAll(g => g.destroyed);
            Time.timeSinceLevelLoad = 0;
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
                if (!go.destroyed)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb && mb.live)
                            list.Add(mb);
            return list;
        }

        internal static IEnumerable<Component> ActiveComponents(Type type)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (type.IsInstanceOfType(c) && !c.destroyed)
                            yield return c;
        }

        // Brings the messages of go and its children in line with their active state:
        // Awake and OnEnable when they become active, OnDisable (and their coroutines stopped) when not.
        internal static void Refresh(GameObject go)
        {
            if (go.destroyed)
                return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb)
                    RefreshBehaviour(mb);
            foreach (Transform child in go.transform.children.ToArray())
                Refresh(child.gameObject);
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            if (mb.destroyed || mb.go.dying)
                return;
            if (!mb.go.activeInHierarchy)
            {
                StopCoroutines(mb, null, null);
                if (mb.live)
                {
                    mb.live = false;
                    Messages.Send(mb, "OnDisable");
                }
                return;
            }
            if (!mb.awoken)
            {
                mb.awoken = true;
                Messages.Send(mb, "Awake");
            }
            bool shouldLive = mb.enabled && !mb.destroyed && mb.go.activeInHierarchy;
            if (shouldLive && !mb.live)
            {
                mb.live = true;
                Messages.Send(mb, "OnEnable");
            }
            else if (!shouldLive && mb.live)
            {
                mb.live = false;
                Messages.Send(mb, "OnDisable");
            }
        }

        internal static void DestroyLater(Object obj, float delay)
        {
            doomed.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed)
                return;
            if (obj is GameObject go)
            {
                if (go.dying)
                    return;
                go.dying = true;
                foreach (Component c in go.components.ToArray())
                    EndComponent(c);
                foreach (Transform child in go.transform.children.ToArray())
                    DestroyNow(child.gameObject);
                go.transform.Detach();
                go.destroyed = true;
            }
            else if (obj is Component c)
            {
                // Destroying a Transform is ignored silently here, while Unity refuses it and logs
                // an error.
                if (c is Transform)
                    return;
                EndComponent(c);
                c.go?.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        private static void EndComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb, null, null);
                if (mb.live)
                {
                    mb.live = false;
                    Messages.Send(mb, "OnDisable");
                }
                if (mb.awoken)
                    Messages.Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine, methodName = methodName };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string methodName, IEnumerator routine)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, owner) && (methodName == null || c.methodName == methodName) && (routine == null || ReferenceEquals(c.routine, routine)))
                    c.done = true;
        }

        private static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in coroutines.ToArray())
                if (!c.done && Ready(c, endOfFrame))
                    Step(c);
        }

        private static bool Ready(Coroutine c, bool endOfFrame)
        {
            object w = c.waitFor;
            if (w is WaitForEndOfFrame || endOfFrame)
                return w is WaitForEndOfFrame && endOfFrame;
            if (w is Coroutine other)
                return other.done;
            if (w is CustomYieldInstruction y)
                return !y.keepWaiting;
            if (w is AsyncOperation op)
                return op.isDone;
            if (c.frame == frame)
                return false;   // yielded this frame: resumes on the next one
            if (w is WaitForSeconds)
                return Time.time >= c.resumeAt - 1e-5f;
            return true;
        }

        // Runs the coroutine to its next yield and records what it waits for.
        private static void Step(Coroutine c)
        {
            while (true)
            {
                if (c.done)
                    return;
                bool more;
                try
                {
                    more = c.routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogError(e);
                    more = false;
                }
                if (!more || c.done)
                {
                    c.done = true;
                    Coroutine waiter = c.waiter;
                    if (waiter != null && !waiter.done && ReferenceEquals(waiter.waitFor, c))
                        Step(waiter);
                    return;
                }
                object current = c.routine.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                    current = StartCoroutine(c.owner, nested, null);
                c.waitFor = current;
                c.frame = frame;
                if (current is WaitForSeconds w)
                    c.resumeAt = Time.time + w.seconds;
                if (current is Coroutine other)
                {
                    if (!other.done)
                    {
                        other.waiter = c;
                        return;
                    }
                    continue;   // already finished: go on at once
                }
                return;
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float delay)
        {
            invokes.Add((owner, method, Time.time + delay, frame));
        }

        private static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.due > Time.time + 1e-5f || i.frame == frame)
                    continue;
                invokes.Remove(i);
                if (i.owner == null)
                    continue;
                MethodInfo m = Messages.FindMethod(i.owner.GetType(), i.method);
                if (m == null || m.GetParameters().Length != 0)
                {
                    Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                    continue;
                }
                try
                {
                    m.Invoke(i.owner, null);
                }
                catch (TargetInvocationException e)
                {
                    Debug.LogError(e.InnerException);
                }
            }
        }
    }
}
