// Stand-in for DOTween: tweens, sequences and shortcuts, driven by the engine stand-in's frame step (Host.AfterUpdate).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only part of DOTween's Ease enum is declared here. DOTween also has Quart, Quint, Expo,
    /// Circ, Elastic, Bounce and Flash variants, among others.
    /// </summary>
    public enum Ease { Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic, InBack, OutBack }
    public enum LoopType { Restart, Yoyo, Incremental }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>Base of every tween. Time runs only in the frame step; a nested tween is driven by its sequence.</summary>
    public abstract class Tween
    {
        internal object target;
        internal float duration;
        internal int loops = 1;                 // -1: forever
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal AnimationCurve curve;
        internal bool relative;
        internal TweenCallback onComplete, onPlay;

        internal bool isPlaying = true, killed, completed, started, playFired;
        internal Sequence parent;
        internal float position;                // time into the tween, all loops

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal bool TargetDestroyed => target is UnityEngine.Object o && o == null;

        protected abstract void Startup();
        // Applies the state at `local` seconds into loop number `loop`.
        protected abstract void ApplyAt(float local, int loop);
        internal virtual void OnLoopRestart() { }

        internal float Eased(float t)
        {
            if (t >= 1f) return 1f;
            if (curve != null) return curve.Evaluate(t);
            if (t <= 0f) return 0f;
            const float s = 1.70158f;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * t) - 1f);
                case Ease.InQuad: return t * t;
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InCubic: return t * t * t;
                case Ease.OutCubic: { float u = t - 1f; return u * u * u + 1f; }
                case Ease.InOutCubic: return t < 0.5f ? 4f * t * t * t : (t - 1f) * (2f * t - 2f) * (2f * t - 2f) + 1f;
                case Ease.InBack: return t * t * ((s + 1f) * t - s);
                case Ease.OutBack: { float u = t - 1f; return u * u * ((s + 1f) * u + s) + 1f; }
                default: return -t * (t - 2f); // OutQuad, DOTween's default
            }
        }

        // Moves the tween to `p` seconds into its timeline (delays are not modelled). Lands exactly on the end and completes.
        internal void Goto(float p)
        {
            if (killed) return;
            if (!started) { started = true; Startup(); }
            if (p >= FullDuration || duration <= 0f)
            {
                if (completed) return;
                int last = loops < 0 ? 0 : Math.Max(loops, 1) - 1;
                bool back = loopType == LoopType.Yoyo && last % 2 == 1;
                ApplyAt(back ? 0f : duration, last);
                if (loops < 0) return; // zero-length forever loop: just sits on its end value
                completed = true;
                if (parent == null) { killed = true; DOTween.Remove(this); } // auto-kill
                onComplete?.Invoke();
                return;
            }
            int loop = (int)Math.Floor(p / duration);
            float local = p - loop * duration;
            int prevLoop = (int)Math.Floor(position / duration);
            if (loop != prevLoop && loopType != LoopType.Yoyo) OnLoopRestart();
            position = p;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = duration - local;
            ApplyAt(local, loop);
        }

        // One frame for a top-level tween.
        internal void Step(float dt)
        {
            if (killed || !isPlaying || completed) return;
            if (TargetDestroyed) { Kill(); return; }
            if (!playFired) { playFired = true; onPlay?.Invoke(); if (killed || !isPlaying) return; }
            float p = position + dt;
            Goto(p);
            position = Math.Max(position, Math.Min(p, FullDuration));
        }

        internal void DoPlay()
        {
            if (killed || isPlaying) return;
            isPlaying = true;
            playFired = false; // OnPlay fires again when it resumes
        }

        /// <summary>Kills the tween. With complete, it first jumps to its end and calls OnComplete.</summary>
        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete && !completed && loops >= 0) { Goto(FullDuration); }
            killed = true;
            DOTween.Remove(this);
        }

        internal float LoopProgress(float local, int loop)
        {
            float k = Eased(duration > 0f ? local / duration : 1f);
            return loopType == LoopType.Incremental ? k + loop : k;
        }
    }

    /// <summary>A tween of one value, built by the shortcut extensions.</summary>
    public class Tweener : Tween
    {
        internal Action<Tweener> startup;   // reads start values
        internal Action<float> apply;       // progress 0..1 (beyond 1 for Incremental loops)

        internal Tweener(object target, float duration) { this.target = target; this.duration = duration; }

        protected override void Startup() { startup?.Invoke(this); }

        protected override void ApplyAt(float local, int loop)
        {
            if (TargetDestroyed) return;
            apply?.Invoke(LoopProgress(local, loop));
        }
    }

    /// <summary>Tweens placed on a timeline; it drives them itself.</summary>
    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

        internal Sequence() { ease = Ease.Linear; }

        internal void Add(float at, Tween t)
        {
            if (t == null || t.parent != null) return;
            DOTween.Remove(t);
            t.parent = this;
            t.isPlaying = true;
            items.Add(new KeyValuePair<float, Tween>(at, t));
            float end = at + (t.loops < 0 ? t.duration : t.FullDuration);
            if (end > duration) duration = end;
        }

        protected override void Startup() { }

        internal override void OnLoopRestart()
        {
            foreach (var it in items) { it.Value.completed = false; it.Value.position = 0f; }
        }

        protected override void ApplyAt(float local, int loop)
        {
            float p = duration > 0f ? Eased(local / duration) * duration : 0f;
            if (local >= duration) p = duration;
            foreach (var it in items.ToArray())
            {
                if (killed) return;
                Tween t = it.Value;
                float cp = p - it.Key;
                if (t.killed || (cp < 0f && !t.started)) continue;
                if (t.TargetDestroyed) { t.completed = true; continue; }
                float full = t.loops < 0 ? t.duration : t.FullDuration;
                if (t.completed && cp >= full) continue;
                if (!t.playFired) { t.playFired = true; t.onPlay?.Invoke(); }
                t.Goto(Math.Max(0f, Math.Min(cp, full)));
            }
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();

        static DOTween() { Hook(); }

        // Subscribes to the frame step and to Host.Reset exactly once; repeated on every tween creation in case handlers were dropped.
        static void Hook()
        {
            Host.AfterUpdate -= Tick;
            Host.AfterUpdate += Tick;
            Host.Resetting -= OnReset;
            Host.Resetting += OnReset;
        }

        static void OnReset() { Clear(); }

        // One frame for every top-level tween. A throwing callback is reported like the engine does and the rest still run.
        static void Tick(float dt)
        {
            foreach (var t in tweens.ToArray())
            {
                try { t.Step(dt); }
                catch (Exception e)
                {
                    if (Host.ThrowOnError) throw;
                    Host.Errors.Add(e);
                    Console.Error.WriteLine("[dotween] " + e.GetType().Name + ": " + e.Message);
                }
            }
        }

        internal static T Add<T>(T t) where T : Tween
        {
            Hook();
            tweens.Add(t);
            return t;
        }

        internal static void Remove(Tween t) { tweens.Remove(t); }

        public static Sequence Sequence() { return Add(new Sequence()); }

        /// <summary>Live tweens that are not paused, killed or complete (forever loops included).</summary>
        public static int TotalPlayingTweens()
        {
            int n = 0;
            foreach (var t in tweens) if (t.isPlaying && !t.killed && !t.completed) n++;
            return n;
        }

        /// <summary>Kills every tween; OnComplete runs only when complete is true.</summary>
        public static int KillAll(bool complete = false)
        {
            var all = tweens.ToArray();
            foreach (var t in all) t.Kill(complete);
            return all.Length;
        }

        /// <summary>Drops every tween without callbacks.</summary>
        public static void Clear(bool destroy = false)
        {
            // The destroy argument is ignored in this stub. In DOTween, passing true also destroys
            // DOTween's own GameObject and resets its initialisation and default settings.
            foreach (var t in tweens.ToArray()) t.killed = true;
            tweens.Clear();
        }

        internal static int KillTarget(Component c, bool complete)
        {
            if (c == null) return 0;
            GameObject go = c.gameObject;
            Transform tr = c.transform;
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                object o = t.target;
                if (o == null || t.killed) continue;
                // This stub kills a tween whose target is the component, its transform or its
                // GameObject. DOTween's DOKill on a component kills only the tweens whose target
                // is that same object.
                if (ReferenceEquals(o, c) || ReferenceEquals(o, tr) || ReferenceEquals(o, go)) { t.Kill(complete); n++; }
            }
            return n;
        }
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>Sets (replaces) the completion callback.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnPlay<T>(this T t, TweenCallback action) where T : Tween { t.onPlay = action; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; t.curve = null; return t; }
        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween { t.curve = curve; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops == 0 ? 1 : loops; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; return t; }
        /// <summary>The end value is added to the value read when the tween starts.</summary>
        public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }

        /// <summary>Places the tween after the current end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t) { s.Add(s.duration, t); return s; }
        public static Sequence Insert(this Sequence s, float atPosition, Tween t) { s.Add(atPosition, t); return s; }
    }

    public static class TweenExtensions
    {
        public static T Pause<T>(this T t) where T : Tween { if (t != null) t.isPlaying = false; return t; }
        public static T Play<T>(this T t) where T : Tween { if (t != null) t.DoPlay(); return t; }
    }

    public static class ShortcutExtensions
    {
        internal static Vector3 Lerp(Vector3 a, Vector3 b, float k)
        {
            return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
        }

        internal static Vector3 Add(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }

        internal static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }

        internal static Tweener Vector3Tween(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping = false)
        {
            Vector3 from = default(Vector3), to = end;
            var tw = new Tweener(target, duration);
            tw.startup = t => { from = get(); to = t.relative ? Add(from, end) : end; };
            tw.apply = k => set(Snap(Lerp(from, to, k), snapping));
            return DOTween.Add(tw);
        }

        internal static Tweener FloatTween(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            float from = 0f, to = end;
            var tw = new Tweener(target, duration);
            tw.startup = t => { from = get(); to = t.relative ? from + end : end; };
            tw.apply = k => set(from + (to - from) * k);
            return DOTween.Add(tw);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector3Tween(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, () => target.position, v => target.position = v, endValue, duration, snapping);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector3Tween(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);
        }

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>Fast takes the shortest way on each axis; the other modes turn by the raw difference.</summary>
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = default(Vector3), delta = default(Vector3);
            var tw = new Tweener(target, duration);
            tw.startup = t =>
            {
                from = target.localEulerAngles;
                // In this stub, WorldAxisAdd and LocalAxisAdd only add endValue to the local Euler
                // angles. In DOTween they add the rotation around the world or local axes.
                if (t.relative || mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd) delta = endValue;
                else if (mode == RotateMode.Fast)
                    delta = new Vector3(DeltaAngle(from.x, endValue.x), DeltaAngle(from.y, endValue.y), DeltaAngle(from.z, endValue.z));
                else delta = new Vector3(endValue.x - from.x, endValue.y - from.y, endValue.z - from.z);
            };
            tw.apply = k => target.localEulerAngles = Add(from, new Vector3(delta.x * k, delta.y * k, delta.z * k));
            return DOTween.Add(tw);
        }

        static Sequence Jump(Transform target, bool local, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping)
        {
            if (numJumps < 1) numJumps = 1;
            Vector3 from = default(Vector3), to = endValue;
            var tw = new Tweener(target, duration) { ease = Ease.Linear };
            tw.startup = t => { from = local ? target.localPosition : target.position; to = t.parent.relative ? Add(from, endValue) : endValue; };
            tw.apply = k =>
            {
                float f = k * numJumps;
                f -= (float)Math.Floor(f);
                if (k >= 1f) f = 0f;
                Vector3 v = Lerp(from, to, k);
                v = Snap(new Vector3(v.x, v.y + jumpPower * 4f * f * (1f - f), v.z), snapping);
                if (local) target.localPosition = v; else target.position = v;
            };
            Sequence s = DOTween.Sequence();
            s.target = target;
            s.Add(0f, tw);
            return s;
        }

        /// <summary>Moves to endValue along numJumps arcs of height jumpPower (negative arcs downward).</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, false, endValue, jumpPower, numJumps, duration, snapping);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, true, endValue, jumpPower, numJumps, duration, snapping);
        }

        /// <summary>Kills the tweens whose target is this component, its transform or its GameObject. Returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.KillTarget(target, complete);
        }
    }

    public static class ShortcutExtensions46
    {
        static Color WithAlpha(Color c, float a) { return new Color(c.r, c.g, c.b, a); }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.FloatTween(target, () => target.color.a, a => target.color = WithAlpha(target.color, a), endValue, duration);
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return ShortcutExtensions.FloatTween(target, () => target.alpha, a => target.alpha = a, endValue, duration);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            if (endValue > 1f) endValue = 1f; else if (endValue < 0f) endValue = 0f;
            return ShortcutExtensions.FloatTween(target, () => target.fillAmount, f => target.fillAmount = f, endValue, duration);
        }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        {
            Color from = default(Color), to = endValue;
            var tw = new Tweener(target, duration);
            tw.startup = t =>
            {
                from = target.color;
                to = t.relative ? new Color(from.r + endValue.r, from.g + endValue.g, from.b + endValue.b, from.a + endValue.a) : endValue;
            };
            tw.apply = k => target.color = new Color(from.r + (to.r - from.r) * k, from.g + (to.g - from.g) * k,
                                                     from.b + (to.b - from.b) * k, from.a + (to.a - from.a) * k);
            return DOTween.Add(tw);
        }
    }
}
