// Stand-in for DOTween (Demigiant's tween engine): the core tween types, written from the
// project's callers. Tweens move along a timeline: an optional delay, then `loops` cycles of
// `duration` seconds each; nested tweens of a Sequence are driven by the sequence's timeline.
using System;
using System.Collections.Generic;
using DG.Tweening.Plugins.Options;

namespace DG.Tweening {

    public delegate void TweenCallback();

    public enum Ease { Linear, OutQuad, OutQuart, InOutQuint, InOutCirc }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum ScrambleMode { None }

    public abstract class Tween {
        public object target;
        internal float delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onStart, onComplete, onKill, onStepComplete;
        internal Sequence parent;
        internal bool active = true, playing = true, started, completeFired;
        internal int cycle;

        internal abstract float Duration { get; }
        internal float TotalDuration => delay + (loops < 0 ? float.PositiveInfinity : Duration * Math.Max(1, loops));
        internal bool Infinite => loops < 0 && Duration > 0;

        protected virtual void Startup() { }
        // Renders cycle k at the fraction frac (0..1) of its duration.
        internal abstract void RenderCycle(int k, float frac);
        protected virtual void NewCycle() { }

        internal virtual void ResetProgress() {
            cycle = 0;
            completeFired = false;
        }

        // Moves the tween to time t (seconds since it began, delay included) and fires the
        // callbacks of every loop boundary passed on the way.
        internal void Goto(float t) {
            if (t < delay && !started) return;
            EnsureStarted();
            float d = Duration, local = Math.Max(0, t - delay);
            int n = d <= 0 ? 1 : loops < 0 ? int.MaxValue : Math.Max(1, loops);
            bool end = d <= 0 || (loops >= 0 && local >= d * n);
            int k = end ? n - 1 : (int)(local / d);
            float frac = end ? 1 : Math.Min(1, (local - k * d) / d);
            if (k < cycle) cycle = k;
            while (cycle < k) {
                RenderCycle(cycle, 1);
                cycle++;
                onStepComplete?.Invoke();
                if (!active) return;
                NewCycle();
            }
            RenderCycle(k, frac);
            if (!end) {
                completeFired = false;
            } else if (!completeFired) {
                completeFired = true;
                onStepComplete?.Invoke();
                onComplete?.Invoke();
            }
        }

        // One frame of a root tween.
        internal void Advance(float dt) {
            if (!active || !playing || parent != null) return;
            elapsed += dt;
            Goto(elapsed);
            if (completeFired && active) DoKill(false);
        }

        internal void EnsureStarted() {
            if (started) return;
            started = true;
            Startup();
            onStart?.Invoke();
        }

        // complete: to the end (an infinite tween: to the end of its current loop) and OnComplete.
        internal void DoKill(bool complete) {
            if (!active) return;
            if (complete && Infinite) {
                EnsureStarted();
                RenderCycle(cycle, 1);
                onComplete?.Invoke();
            } else if (complete) {
                Goto(TotalDuration);
            }
            if (!active) return;
            active = false;
            Deactivate();
            onKill?.Invoke();
        }

        internal virtual void Deactivate() { }

        internal void DoRewind(bool includeDelay) {
            playing = false;
            if (started) RenderCycle(0, 0);
            ResetProgress();
            elapsed = includeDelay ? 0 : delay;
        }

        internal static float Evaluate(Ease ease, float t) {
            switch (ease) {
            case Ease.Linear: return t;
            case Ease.OutQuad: return 1 - (1 - t) * (1 - t);
            case Ease.OutQuart: return 1 - (float)Math.Pow(1 - t, 4);
            case Ease.InOutQuint:
                return t < 0.5f ? 16 * (float)Math.Pow(t, 5) : 1 - (float)Math.Pow(2 - 2 * t, 5) / 2;
            case Ease.InOutCirc:
                return t < 0.5f ? (1 - (float)Math.Sqrt(1 - 4 * t * t)) / 2
                    : ((float)Math.Sqrt(1 - (2 - 2 * t) * (2 - 2 * t)) + 1) / 2;
            }
            return t;
        }

        // The eased position of cycle k: Yoyo plays odd cycles backwards, Incremental carries on
        // from where the previous cycle ended (k + e, used as an unclamped lerp factor).
        internal float EasedPosition(int k, float frac) {
            if (loopType == LoopType.Yoyo && k % 2 == 1) return Evaluate(ease, 1 - frac);
            return Evaluate(ease, frac) + (loopType == LoopType.Incremental ? k : 0);
        }
    }

    public abstract class Tweener : Tween {
        internal float duration;
        internal override float Duration => duration;
    }

    public sealed class Sequence : Tween {
        internal readonly List<Tween> children = new List<Tween>();
        internal readonly List<float> positions = new List<float>();
        internal float intervalEnd, lastInsert, lastPos;

        public Sequence() {
            ease = Ease.Linear;
        }

        internal override float Duration {
            get {
                float d = intervalEnd;
                for (int i = 0; i < children.Count; i++) d = Math.Max(d, positions[i] + children[i].TotalDuration);
                return d;
            }
        }

        internal void Add(float at, Tween t) {
            if (t == null || !t.active || t.parent != null || t == this) return;
            t.parent = this;
            children.Add(t);
            positions.Add(at);
            lastInsert = at;
        }

        internal override void RenderCycle(int k, float frac) {
            float d = Duration;
            bool back = loopType == LoopType.Yoyo && k % 2 == 1;
            MoveTo(Evaluate(ease, back ? 1 - frac : frac) * d);
        }

        protected override void NewCycle() {
            if (loopType != LoopType.Yoyo) MoveTo(0);
        }

        internal override void ResetProgress() {
            base.ResetProgress();
            if (lastPos > 0) MoveTo(0);
        }

        // Plays the children over the stretch from lastPos to pos: forwards in order, backwards in
        // reverse order; a child is rendered only when the stretch touches its span.
        void MoveTo(float pos) {
            if (pos >= lastPos) {
                for (int i = 0; i < children.Count; i++) {
                    Tween c = children[i];
                    float cs = positions[i], ce = cs + c.TotalDuration;
                    if (c.active && pos >= cs && (lastPos < ce || !c.completeFired)) c.Goto(pos - cs);
                }
            } else {
                for (int i = children.Count - 1; i >= 0; i--) {
                    Tween c = children[i];
                    float cs = positions[i], ce = cs + c.TotalDuration;
                    if (!c.active || lastPos < cs || pos > ce) continue;
                    c.Goto(pos - cs);
                    if (pos <= cs) c.ResetProgress();
                }
            }
            lastPos = pos;
        }

        internal override void Deactivate() {
            foreach (Tween c in children) {
                c.active = false;
                c.Deactivate();
            }
        }
    }
}

namespace DG.Tweening.Core {

    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);

    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions {
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        public T1 startValue;
        public T2 endValue;
        public TPlugOptions plugOptions;
        // Value at an eased position (0 = start, 1 = end; beyond 1 for Incremental loops).
        internal Func<T1, T2, float, T1> lerp;

        protected override void Startup() {
            startValue = getter();
        }

        internal override void RenderCycle(int k, float frac) {
            setter(lerp(startValue, endValue, EasedPosition(k, frac)));
        }
    }
}

namespace DG.Tweening.Plugins.Options {

    public interface IPlugOptions { }

    public struct VectorOptions : IPlugOptions { }

    public struct FloatOptions : IPlugOptions { }

    public struct ColorOptions : IPlugOptions {
        public bool alphaOnly;
    }
}
