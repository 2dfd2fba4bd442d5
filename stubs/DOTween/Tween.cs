// Stand-in for DOTween (DG.Tweening): tweens run on the stand-in engine's frame loop.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    // Every ease runs linear in the stand-in.
    public enum Ease
    {
        Linear, InSine, OutSine, InCubic, OutCubic, InOutCubic, OutQuart, OutQuint, InOutQuint,
        InExpo, OutExpo, InOutExpo, OutCirc, InElastic, OutElastic, InOutElastic,
        InBack, OutBack, InOutBack, InBounce, OutBounce, InFlash, InOutFlash
    }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360 }

    public enum ScrambleMode { None }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay;
        internal int loops = 1;              // -1: forever
        internal LoopType loopType;
        internal TweenCallback onStart, onPlay, onComplete;
        internal Action begin;               // takes the start value when the tween starts
        internal Action<float, int> apply;   // (position 0..1 in the loop, loops added for Incremental)
        internal bool alive = true;
        bool started;
        double elapsed;

        internal Tween() { }

        internal bool TargetGone => target is UnityEngine.Object o && o == null;

        void Start()
        {
            started = true;
            begin?.Invoke();
            onStart?.Invoke();
            if (alive) onPlay?.Invoke();
        }

        internal void Advance(float dt)
        {
            if (!started)
            {
                delay -= dt;
                if (delay > 0f) return;
                dt = -delay;
                Start();
                if (!alive) return;
            }
            elapsed += dt;
            if (loops >= 0 && elapsed >= (double)duration * loops) { Complete(); return; }
            if (duration <= 0f) { Apply(1f, 0); return; }
            int n = (int)(elapsed / duration);
            Apply((float)(elapsed / duration - n), n);
        }

        void Apply(float p, int n)
        {
            if (loopType == LoopType.Yoyo) apply(n % 2 == 1 ? 1f - p : p, 0);
            else apply(p, loopType == LoopType.Incremental ? n : 0);
        }

        // Jumps to the end and fires OnComplete; tweens looping forever are left as they are.
        internal void Complete()
        {
            if (!alive || loops < 0) return;
            if (!started) Start();
            if (!alive) return;
            Apply(1f, loops - 1);
            alive = false;
            onComplete?.Invoke();
        }

        internal void End(bool complete)
        {
            if (complete) Complete();
            alive = false;
        }
    }

    public sealed class Tweener : Tween
    {
        internal Tweener(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
        }

        internal static Vector3 Round(Vector3 v) => new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z));

        // A tween from the value at start to end(start).
        internal static Tweener Vector(object target, float duration, Func<Vector3> get, Action<Vector3> set,
            Func<Vector3, Vector3> end, bool snapping = false)
        {
            Vector3 from = new Vector3(), change = new Vector3();
            var t = new Tweener(target, duration);
            t.begin = () => { from = get(); change = end(from) - from; };
            t.apply = (p, n) =>
            {
                Vector3 v = from + change * (n + p);
                set(snapping ? Round(v) : v);
            };
            return TweenRunner.Add(t);
        }

        internal static Tweener Float(object target, float duration, Func<float> get, Action<float> set,
            float end, bool snapping = false)
        {
            float from = 0f;
            var t = new Tweener(target, duration);
            t.begin = () => from = get();
            t.apply = (p, n) =>
            {
                float v = from + (end - from) * (n + p);
                set(snapping ? MathF.Round(v) : v);
            };
            return TweenRunner.Add(t);
        }

        // Shakes: last their duration, show nothing, and end where they started.
        internal static Tweener Hold<T>(object target, float duration, Func<T> get, Action<T> set)
        {
            T from = default;
            var t = new Tweener(target, duration);
            t.begin = () => from = get();
            t.apply = (p, n) => { if (p >= 1f || p <= 0f) set(from); };
            return TweenRunner.Add(t);
        }
    }

    // Live tweens, advanced by a hidden driver object's Update.
    internal static class TweenRunner
    {
        static readonly List<Tween> live = new List<Tween>();
        static DOTweenDriver driver;

        internal static T Add<T>(T t) where T : Tween
        {
            if (driver == null)
            {
                // First tween, or the engine was reset: tweens of the old world are dropped.
                live.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenDriver>();
            }
            live.Add(t);
            return t;
        }

        internal static void Step(float dt)
        {
            foreach (Tween t in live.ToArray())
            {
                if (!t.alive) continue;
                if (t.TargetGone) { t.alive = false; continue; }
                t.Advance(dt);
            }
            live.RemoveAll(t => !t.alive);
        }

        internal static int ForTarget(object target, bool complete, bool kill)
        {
            int count = 0;
            foreach (Tween t in live.ToArray())
            {
                if (!t.alive || !ReferenceEquals(t.target, target)) continue;
                count++;
                if (kill) t.End(complete);
                else if (complete) t.Complete();
            }
            return count;
        }
    }

    internal sealed class DOTweenDriver : MonoBehaviour
    {
        void Update() => TweenRunner.Step(Time.deltaTime);
    }

    public static class DOTween
    {
        /// <summary>
        /// Only tweens whose target is this very object are matched, and the count of those is
        /// returned; DOTween's Kill also matches tweens whose id equals the argument.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false) => TweenRunner.ForTarget(targetOrId, complete, true);
    }

    public static class TweenExtensions
    {
        // Tweens play on their own; Play only hands the tween back.
        public static T Play<T>(this T t) where T : Tween => t;

        public static void Kill(this Tween t, bool complete = false) => t.End(complete);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            t.loops = loops == 0 ? 1 : (loops < 0 ? -1 : loops);
            t.loopType = loopType;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween { t.onStart = action; return t; }

        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}
