// Stand-in for the DOTween plug-in (DG.Tweening): tweens, their settings and callbacks, DOTween.To/ToAlpha/Kill,
// DOVirtual.DelayedCall. Tweens advance on the host's frame tick (UnityEngine.Host.Tick) and die on Host.OnReset.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening.Plugins.Options
{
    public struct FloatOptions { }
    public struct NoOptions { }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>Path data of DOTween's path tweens (imported by the game, not used).</summary>
    public class Path { }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    /// <summary>A tween of one value of type T1 from its start to its end value (T2 is the same type here).</summary>
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal DOGetter<T1> getter; internal DOSetter<T1> setter;
        internal T1 startValue, endValue; internal Func<T1, T1> endFromStart;
        internal override void Begin()
        {
            if (fromApplied) return;
            startValue = getter();
            if (endFromStart != null) endValue = endFromStart(startValue);
        }
        internal void MakeFrom(bool relative)
        {
            T1 cur = getter(); Begin();
            startValue = relative ? Ops<T1>.Add(cur, endValue) : endValue; endValue = cur;
            fromApplied = true; setter(startValue);
        }
        internal override void Apply(int loop, float f)
        {
            T1 a = startValue, b = endValue;
            if (loopType == LoopType.Incremental && loop > 0)
            {
                T1 d = Ops<T1>.Sub(endValue, startValue);
                for (int i = 0; i < loop; i++) { a = Ops<T1>.Add(a, d); b = Ops<T1>.Add(b, d); }
            }
            setter(Ops<T1>.Lerp(a, b, f));
        }
    }

    /// <summary>Arithmetic on the value types tweens move.</summary>
    internal static class Ops<T>
    {
        public static Func<T, T, float, T> Lerp; public static Func<T, T, T> Add, Sub;
        static float L(float a, float b, float t) => a + (b - a) * t;
        static void Set<U>(Func<U, U, float, U> l, Func<U, U, U> a, Func<U, U, U> s)
        { Lerp = (Func<T, T, float, T>)(object)l; Add = (Func<T, T, T>)(object)a; Sub = (Func<T, T, T>)(object)s; }
        /// <summary>
        /// Only float, int, Vector2, Vector3 and Color have arithmetic in this stub. A tween of any
        /// other type throws NotSupportedException from this static constructor, and the caller
        /// receives it wrapped in a TypeInitializationException. DOTween itself also tweens other
        /// types, such as Quaternion and Rect.
        /// </summary>
        static Ops()
        {
            if (typeof(T) == typeof(float)) Set<float>(L, (a, b) => a + b, (a, b) => a - b);
            else if (typeof(T) == typeof(int)) Set<int>((a, b, t) => (int)Math.Round(L(a, b, t)), (a, b) => a + b, (a, b) => a - b);
            else if (typeof(T) == typeof(Vector2)) Set<Vector2>((a, b, t) => new Vector2(L(a.x, b.x, t), L(a.y, b.y, t)),
                (a, b) => new Vector2(a.x + b.x, a.y + b.y), (a, b) => new Vector2(a.x - b.x, a.y - b.y));
            else if (typeof(T) == typeof(Vector3)) Set<Vector3>((a, b, t) => new Vector3(L(a.x, b.x, t), L(a.y, b.y, t), L(a.z, b.z, t)),
                (a, b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z), (a, b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z));
            else if (typeof(T) == typeof(Color)) Set<Color>((a, b, t) => new Color(L(a.r, b.r, t), L(a.g, b.g, t), L(a.b, b.b, t), L(a.a, b.a, t)),
                (a, b) => new Color(a.r + b.r, a.g + b.g, a.b + b.b, a.a + b.a), (a, b) => new Color(a.r - b.r, a.g - b.g, a.b - b.b, a.a - b.a));
            else throw new NotSupportedException("tween of " + typeof(T));
        }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum LoopType { Restart, Yoyo, Incremental }
    // Families in groups of three (In, Out, InOut) so Eval can derive Out and InOut from In.
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    /// <summary>A running animation: an optional delay, then loops of `duration` seconds each.</summary>
    public abstract class Tween
    {
        internal object target, id;
        internal float duration, delay, position; internal int loops = 1, loopsDone;
        internal LoopType loopType; internal Ease ease = Ease.OutQuad;
        internal bool started, fromApplied, killed, playing = true;
        internal TweenCallback onComplete, onStepComplete;
        internal Tween() { TweenManager.Add(this); }
        internal virtual void Begin() { }
        internal virtual void Apply(int loop, float f) { }

        /// <summary>Value position for `t` (0..1 of the loop): yoyo loops run backwards, then the ease applies.</summary>
        internal void ApplyAt(int loop, float t)
        {
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            Apply(loop, EaseEval.Eval(ease, t));
        }

        /// <summary>Advances by dt seconds; false when the tween is over.</summary>
        internal bool Advance(float dt)
        {
            if (killed) return false;
            if (target is UnityEngine.Object o && o == null) { killed = true; return false; } // safe mode: target destroyed
            if (!playing) return true;
            if (delay > 0) { delay -= dt; if (delay > 0) return true; dt = -delay; delay = 0; }
            if (!started) { started = true; Begin(); }
            position += dt;
            while (!killed)
            {
                if (position < duration) { ApplyAt(loopsDone, position / duration); return true; }
                ApplyAt(loopsDone, 1f);
                loopsDone++;
                TweenManager.Call(onStepComplete);
                if (killed) return false;
                if (loops >= 0 && loopsDone >= loops) { killed = true; TweenManager.Call(onComplete); return false; }
                position = duration > 0 ? position - duration : 0;
                if (duration <= 0) return true; // zero-length infinite loops: one per frame
            }
            return false;
        }

        internal void DoComplete()
        {
            if (killed) return;
            if (!started) { started = true; Begin(); }
            int last = loops > 0 ? loops - 1 : 0;
            ApplyAt(last, 1f);
            killed = true;
            TweenManager.Call(onComplete);
        }
    }

    public abstract class Tweener : Tween { }

    /// <summary>A timed callback (DOVirtual.DelayedCall): the callback runs at the end of every loop.</summary>
    internal class CallbackTween : Tween { }

    /// <summary>Random position shake around the start position, fading out if asked; ends back at the start.</summary>
    internal class ShakeTween : Tweener
    {
        static readonly System.Random Rnd = new System.Random();
        internal Func<Vector3> get; internal Action<Vector3> set; internal Vector3 strength, start, offset; internal int vibrato; internal bool fadeOut, snapping; int step = -1;
        internal override void Begin() => start = get();
        internal override void Apply(int loop, float f)
        {
            if (f >= 1f) { set(start); return; }
            int s = (int)(f * duration * Math.Max(1, vibrato));
            // The offset jumps to a new random point vibrato times per second and stays there
            // until the next step. DOTween's shake instead moves smoothly from one shake point to
            // the next.
            if (s != step) { step = s; offset = new Vector3((float)(Rnd.NextDouble() * 2 - 1) * strength.x, (float)(Rnd.NextDouble() * 2 - 1) * strength.y, (float)(Rnd.NextDouble() * 2 - 1) * strength.z); }
            float k = fadeOut ? 1 - f : 1;
            var p = new Vector3(start.x + offset.x * k, start.y + offset.y * k, start.z + offset.z * k);
            if (snapping) p = new Vector3((float)Math.Round(p.x), (float)Math.Round(p.y), (float)Math.Round(p.z));
            set(p);
        }
    }

    /// <summary>Runs every live tween once per host frame.</summary>
    internal static class TweenManager
    {
        static readonly List<Tween> All = new List<Tween>();
        static TweenManager()
        {
            Host.Tick += dt =>
            {
                foreach (var t in All.ToArray()) // tweens made during this tick wait for the next
                {
                    if (t.killed) continue;
                    try { t.Advance(dt); }
                    catch (Exception e) { t.killed = true; Debug.LogWarning("DOTween: a tween failed and was killed (safe mode): " + e.Message); }
                }
                All.RemoveAll(t => t.killed);
            };
            Host.OnReset += () => { foreach (var t in All) t.killed = true; All.Clear(); };
        }
        internal static void Add(Tween t) => All.Add(t);
        internal static IEnumerable<Tween> Live() { foreach (var t in All.ToArray()) if (!t.killed) yield return t; }
        internal static void Call(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e); } // as DOTween's safe mode
        }
    }

    internal static class EaseEval
    {
        static float In(int fam, float t)
        {
            switch (fam)
            {
                case 0: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
                case 7: return t <= 0 || t >= 1 ? t : -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1.075) * 2 * Math.PI / 0.3));
                case 8: return t * t * (2.70158f * t - 1.70158f);
                default: return 1 - OutBounce(1 - t);
            }
        }
        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
        }
        internal static float Eval(Ease e, float t)
        {
            if (e == Ease.Linear || t <= 0 || t >= 1) return t <= 0 ? 0 : t >= 1 ? 1 : t;
            if (e == Ease.Unset) e = Ease.OutQuad;
            int fam = ((int)e - 2) / 3, kind = ((int)e - 2) % 3;
            if (kind == 0) return In(fam, t);
            if (kind == 1) return 1 - In(fam, 1 - t);
            return t < 0.5f ? In(fam, 2 * t) / 2 : 1 - In(fam, 2 - 2 * t) / 2;
        }
    }

    public static class DOTween
    {
        internal static TweenerCore<T, T, O> Make<T, O>(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, object target = null) where O : struct
            => new TweenerCore<T, T, O> { getter = getter, setter = setter, endValue = endValue, duration = duration, target = target };
        public static TweenerCore<float, float, FloatOptions> To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
            => Make<float, FloatOptions>(getter, setter, endValue, duration);
        public static TweenerCore<int, int, NoOptions> To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
            => Make<int, NoOptions>(getter, setter, endValue, duration);
        /// <summary>Fades only the alpha of a colour value.</summary>
        public static TweenerCore<Color, Color, NoOptions> ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            var t = Make<Color, NoOptions>(getter, setter, default, duration);
            t.endFromStart = c => new Color(c.r, c.g, c.b, endValue);
            return t;
        }
        /// <summary>Kills the tweens whose target or id is `targetOrId` (or that tween itself); returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            int n = 0;
            if (targetOrId == null) return 0;
            foreach (var t in TweenManager.Live())
                if (ReferenceEquals(t, targetOrId) || ReferenceEquals(t.target, targetOrId) || Equals(t.id, targetOrId))
                { n++; if (complete) t.DoComplete(); t.killed = true; }
            return n;
        }
    }

    /// <summary>
    /// DelayedCall ignores its ignoreTimeScale argument in this stub. When that flag is true,
    /// DOTween runs the delay independent of Time.timeScale.
    /// </summary>
    public static class DOVirtual
    {
        /// <summary>Calls `callback` after `delay` seconds (again after each further loop when looped).</summary>
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true)
            => new CallbackTween { duration = delay, onStepComplete = callback, ease = Ease.Linear };
    }

    /// <summary>Settings and control of tweens, chained as in DOTween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        /// <summary>Plays from the given value to the current one (relative: current + value), jumping there at once.</summary>
        public static TweenerCore<T1, T2, O> From<T1, T2, O>(this TweenerCore<T1, T2, O> t, bool isRelative = false) where O : struct
        { if (!t.started) t.MakeFrom(isRelative); return t; }
    }

    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false) { if (t == null) return; if (complete) t.DoComplete(); t.killed = true; }
        public static float ElapsedPercentage(this Tween t, bool includeLoops = true)
        {
            if (t.loops > 0 && t.loopsDone >= t.loops) return 1;
            if (t.duration <= 0) return 0;
            float p = Math.Min(t.position, t.duration);
            return includeLoops && t.loops > 0 ? (t.loopsDone * t.duration + p) / (t.loops * t.duration) : p / t.duration;
        }
        internal static void Play(this Tween t) => t.playing = true;
    }
}
