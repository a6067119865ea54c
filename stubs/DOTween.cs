// Stand-in for DOTween (DG.Tweening), the tweening library: DOTween.Sequence, Tween/Tweener/Sequence,
// Ease, RotateMode, the shortcut extensions the game calls (DOFade, DOLocalMoveX/Y, DOMoveY, DOScale,
// DORotate, DOKill), TweenSettingsExtensions and ShortcutExtensions46.
// Written from the game's callers. The engine's host loop drives every tween through TweenHost.Step.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>The eases the game uses. Tweeners default to OutQuad, sequences to Linear.</summary>
    public enum Ease { Linear, InQuad, OutQuad, InOutQuad, InBack, OutBack, InOutBack }

    /// <summary>Fast: the shortest way to the end angles.</summary>
    public enum RotateMode { Fast }

    /// <summary>
    /// A tween. It starts playing at the first host step after it was made, and
    /// that is when it reads its start value. Once it is finished (and auto-killed) or killed, its
    /// target is null. If its target is destroyed it is killed without completing (DOTween's safe
    /// mode). A tween put into a Sequence is played by the sequence, on the sequence's time.
    /// </summary>
    public abstract class Tween
    {
        /// <summary>What the tween moves (the transform or graphic); null once finished or killed.</summary>
        public object target;

        internal int loops = 1;
        internal Ease easeType;
        internal bool isIndependentUpdate;
        internal bool autoKill = true;
        internal TweenCallback onComplete;

        internal bool active = true;
        internal Sequence parent;
        internal float seqStart;
        internal bool startupDone, isComplete;
        internal float elapsed;
        internal int completedLoops;

        internal enum Status { Running, Done, Dead }

        /// <summary>One loop's length.</summary>
        internal abstract float Duration { get; }
        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : Duration * Math.Max(1, loops); } }

        internal virtual bool TargetGone { get { return false; } }
        internal virtual void Startup() { }
        /// <summary>Shows the tween at this fraction of one loop; false when a target is gone.</summary>
        internal abstract bool Render(float fraction);
        internal virtual bool OnLoopRestart() { return true; }

        internal virtual void Rewind()
        {
            completedLoops = 0;
            isComplete = false;
            if (startupDone) Render(0f);
        }

        /// <summary>Shows the tween at time t (from its start).</summary>
        internal Status Goto(float t)
        {
            if (TargetGone) return Status.Dead;
            if (!startupDone) { startupDone = true; Startup(); }
            float d = Duration;
            int count = loops < 0 ? int.MaxValue : Math.Max(1, loops);
            bool done = d <= 0f || (loops >= 0 && t >= d * count);
            int loop;
            float frac;
            if (done) { loop = d <= 0f ? 0 : count - 1; frac = 1f; }
            else
            {
                loop = (int)(t / d);
                frac = (t - loop * d) / d;
            }
            if (loop > completedLoops)
            {
                if (!OnLoopRestart()) return Status.Dead;
                completedLoops = loop;
            }
            if (!Render(frac)) return Status.Dead;
            return done ? Status.Done : Status.Running;
        }

        /// <summary>A standalone tween's frame.</summary>
        internal void Advance(float dt)
        {
            if (!active || isComplete || parent != null) return;
            elapsed += dt;
            Status st = Goto(elapsed);
            if (!active) return;
            if (st == Status.Dead) { Kill(); return; }
            if (st == Status.Done) Finish();
        }

        void Finish()
        {
            isComplete = true;
            TweenHost.Fire(onComplete);
            if (autoKill) Kill();
        }

        /// <summary>Jumps to the end, runs OnComplete, and (when auto-killed) kills it.</summary>
        internal void Complete()
        {
            if (!active || isComplete || parent != null) return;
            if (loops < 0) { Kill(); return; }
            elapsed = FullDuration;
            Status st = Goto(elapsed);
            if (!active) return;
            if (st == Status.Dead) { Kill(); return; }
            Finish();
        }

        internal virtual void Kill()
        {
            if (!active) return;
            active = false;
            target = null;
            TweenHost.Remove(this);
        }
    }

    /// <summary>A tween of one value of one target, from its value at start to an end value.</summary>
    public class Tweener : Tween
    {
        readonly float duration;
        readonly Action startup;
        readonly Action<float> apply;

        internal Tweener(object target, float duration, Action startup, Action<float> apply)
        {
            this.target = target;
            this.duration = Math.Max(0f, duration);
            this.startup = startup;
            this.apply = apply;
            easeType = Ease.OutQuad;
            TweenHost.Add(this);
        }

        internal override float Duration { get { return duration; } }

        internal override bool TargetGone
        {
            get
            {
                if (target == null) return true;
                UnityEngine.Object o = target as UnityEngine.Object;
                return !ReferenceEquals(o, null) && o == null;
            }
        }

        internal override void Startup() { startup(); }

        internal override bool Render(float fraction)
        {
            if (TargetGone) return false;
            apply(EaseMath.Evaluate(easeType, fraction));
            return true;
        }
    }

    /// <summary>Tweens placed on one timeline (Append puts one at the end, Insert at a time).</summary>
    public class Sequence : Tween
    {
        readonly List<Tween> children = new List<Tween>();

        internal Sequence()
        {
            easeType = Ease.Linear;
            TweenHost.Add(this);
        }

        internal override float Duration
        {
            get
            {
                float d = 0f;
                foreach (Tween c in children) d = Math.Max(d, c.seqStart + c.FullDuration);
                return d;
            }
        }

        internal void AddChild(Tween t, float at)
        {
            if (t == null || !t.active || t.parent != null || t == this || startupDone) return;
            t.parent = this;
            TweenHost.Remove(t);
            if (t.loops < 0) t.loops = 1;
            t.seqStart = at;
            children.Add(t);
        }

        internal override bool Render(float fraction)
        {
            return RenderAt(EaseMath.Evaluate(easeType, fraction) * Duration);
        }

        bool RenderAt(float pos)
        {
            for (int i = 0; i < children.Count; i++)
            {
                if (!active) return true;
                Tween c = children[i];
                if (!c.active || c.isComplete || pos < c.seqStart) continue;
                Status st = c.Goto(pos - c.seqStart);
                if (st == Status.Dead) return false;
                if (st == Status.Done)
                {
                    c.isComplete = true;
                    TweenHost.Fire(c.onComplete);
                }
            }
            return true;
        }

        internal override bool OnLoopRestart()
        {
            if (!RenderAt(Duration)) return false;
            for (int i = children.Count - 1; i >= 0; i--) children[i].Rewind();
            return true;
        }

        internal override void Rewind()
        {
            completedLoops = 0;
            isComplete = false;
            for (int i = children.Count - 1; i >= 0; i--) children[i].Rewind();
        }

        internal override void Kill()
        {
            if (!active) return;
            base.Kill();
            foreach (Tween c in children) c.Kill();
        }
    }

    public static class DOTween
    {
        /// <summary>A new empty sequence; it plays from the next host step.</summary>
        public static Sequence Sequence() { return new Sequence(); }
    }

    /// <summary>The engine's host loop drives every running tween through this class.</summary>
    public static class TweenHost
    {
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t) { tweens.Add(t); }
        internal static void Remove(Tween t) { tweens.Remove(t); }

        /// <summary>Advances tweens: scaled ones by deltaTime, SetUpdate(true) ones by unscaledDeltaTime.
        /// Tweens made during this step start at the next one.</summary>
        public static void Step(float deltaTime, float unscaledDeltaTime)
        {
            Tween[] now = tweens.ToArray();
            foreach (Tween t in now)
                t.Advance(t.isIndependentUpdate ? unscaledDeltaTime : deltaTime);
        }

        /// <summary>Drops every tween (the host's reset).</summary>
        public static void Clear()
        {
            Tween[] now = tweens.ToArray();
            tweens.Clear();
            foreach (Tween t in now) t.Kill();
        }

        /// <summary>Kills (or completes and kills) the standalone tweens of that target.</summary>
        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.active || t.target == null || !ReferenceEquals(t.target, target)) continue;
                if (complete) t.Complete();
                t.Kill();
                n++;
            }
            return n;
        }

        /// <summary>Runs a callback; an exception in it is logged, as DOTween's safe mode does, and kept
        /// with the host's other exceptions.</summary>
        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Host.Exceptions.Add(e); Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e); }
        }
    }

    static class EaseMath
    {
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float t)
        {
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2f);
                case Ease.InOutQuad: return t < 0.5f ? 2f * t * t : -1f + (4f - 2f * t) * t;
                case Ease.InBack: return t * t * ((Overshoot + 1f) * t - Overshoot);
                case Ease.OutBack:
                    {
                        float u = t - 1f;
                        return u * u * ((Overshoot + 1f) * u + Overshoot) + 1f;
                    }
                case Ease.InOutBack:
                    {
                        float s = Overshoot * 1.525f;
                        float u = t * 2f;
                        if (u < 1f) return 0.5f * (u * u * ((s + 1f) * u - s));
                        u -= 2f;
                        return 0.5f * (u * u * ((s + 1f) * u + s) + 2f);
                    }
                default: return t;
            }
        }
    }

    /// <summary>Settings, chained after a tween is made. They do nothing on a null or killed tween.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null && t.active) t.easeType = ease;
            return t;
        }

        /// <summary>Plays the tween this many times (-1: forever), each time from its start value.</summary>
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && t.active && !t.startupDone) t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        /// <summary>true: the tween runs on unscaled time (ignores Time.timeScale).</summary>
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween
        {
            if (t != null && t.active) t.isIndependentUpdate = isIndependentUpdate;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            if (t != null && t.active) t.autoKill = autoKillOnCompletion;
            return t;
        }

        /// <summary>Called once, after the last loop.</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null && t.active) t.onComplete = action;
            return t;
        }

        /// <summary>Puts the tween at the end of the sequence.</summary>
        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active) s.AddChild(t, s.Duration);
            return s;
        }

        /// <summary>Puts the tween at this time of the sequence.</summary>
        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && s.active) s.AddChild(t, Math.Max(0f, atPosition));
            return s;
        }
    }

    /// <summary>Transform and component shortcuts.</summary>
    public static class ShortcutExtensions
    {
        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOMoveAxis(target, false, 1, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOMoveAxis(target, true, 0, endValue, duration, snapping);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return DOMoveAxis(target, true, 1, endValue, duration, snapping);
        }

        /// <summary>Moves one axis of the world (or local) position.</summary>
        static Tweener DOMoveAxis(Transform target, bool local, int axis, float endValue, float duration, bool snapping)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = (local ? target.localPosition : target.position)[axis], k =>
            {
                Vector3 p = local ? target.localPosition : target.position;
                p[axis] = Snap(from + (endValue - from) * k, snapping);
                if (local) target.localPosition = p; else target.position = p;
            });
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 from = Vector3.zero;
            return new Tweener(target, duration, () => from = target.localScale, k =>
            {
                target.localScale = new Vector3(from.x + (endValue.x - from.x) * k,
                                                from.y + (endValue.y - from.y) * k,
                                                from.z + (endValue.z - from.z) * k);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOScale(target, new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>Turns the world rotation to these euler angles.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 from = Vector3.zero, to = endValue;
            return new Tweener(target, duration, () =>
            {
                from = target.eulerAngles;
                to = endValue;
                if (mode == RotateMode.Fast)
                    to = new Vector3(from.x + Shortest(from.x, endValue.x),
                                     from.y + Shortest(from.y, endValue.y),
                                     from.z + Shortest(from.z, endValue.z));
            }, k =>
            {
                target.eulerAngles = new Vector3(from.x + (to.x - from.x) * k,
                                                 from.y + (to.y - from.y) * k,
                                                 from.z + (to.z - from.z) * k);
            });
        }

        static float Shortest(float a, float b)
        {
            float d = (b - a) % 360f;
            if (d > 180f) d -= 360f;
            if (d < -180f) d += 360f;
            return d;
        }

        /// <summary>Kills the tweens whose target is this component (or transform); returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenHost.KillTarget(target, complete);
        }
    }

    /// <summary>UI shortcuts.</summary>
    public static class ShortcutExtensions46
    {
        /// <summary>Fades the graphic's alpha to endValue, keeping its colour.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            float from = 0f;
            return new Tweener(target, duration, () => from = target.color.a, k =>
            {
                Color c = target.color;
                c.a = from + (endValue - from) * k;
                target.color = c;
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return DOFade((Graphic)target, endValue, duration);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return DOFade((Graphic)target, endValue, duration);
        }
    }
}
