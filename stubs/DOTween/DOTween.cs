// Stand-in for DOTween (Demigiant's tween engine): the tween manager, its hidden per-frame
// driver, and the chained settings and control calls (TweenSettingsExtensions, TweenExtensions).
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening {

    public static class DOTween {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent driver;

        static DOTween() {
            EngineHost.OnReset += Clear;
        }

        public static TweenerCore<Vector2, Vector2, VectorOptions> To(DOGetter<Vector2> getter, DOSetter<Vector2> setter, Vector2 endValue, float duration) {
            return Create<Vector2, Vector2, VectorOptions>(null, getter, setter, endValue, duration, LerpVector2);
        }

        // A "virtual" tween: the setter receives startValue..endValue.
        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration) {
            return Create<float, float, FloatOptions>(null, () => startValue, setter, endValue, duration, LerpFloat);
        }

        public static Sequence Sequence() {
            Sequence s = new Sequence();
            Register(s);
            return s;
        }

        // Kills every running top-level tween whose target is targetOrId.
        public static int Kill(object targetOrId, bool complete = false) {
            // DOTween also matches a tween's id; this stub matches only the tween's target, and
            // only by reference.
            int n = 0;
            if (targetOrId == null) return 0;
            foreach (Tween t in tweens.ToArray()) {
                if (t.active && t.parent == null && ReferenceEquals(t.target, targetOrId)) {
                    t.DoKill(complete);
                    n++;
                }
            }
            return n;
        }

        internal static TweenerCore<T1, T2, TO> Create<T1, T2, TO>(object target, DOGetter<T1> getter, DOSetter<T1> setter,
                T2 endValue, float duration, Func<T1, T2, float, T1> lerp) where TO : struct, IPlugOptions {
            var t = new TweenerCore<T1, T2, TO> {
                target = target, getter = getter, setter = setter, endValue = endValue, lerp = lerp
            };
            t.duration = Math.Max(0, duration);
            Register(t);
            if (t.duration <= 0) {
                // Applied at once; OnComplete still fires on the next frame.
                t.EnsureStarted();
                t.RenderCycle(0, 1);
            }
            return t;
        }

        static void Register(Tween t) {
            tweens.Add(t);
            if (driver == null) {
                GameObject go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<DOTweenComponent>();
            }
        }

        // One frame for every top-level tween; tweens created meanwhile start next frame.
        internal static void Step(float deltaTime) {
            foreach (Tween t in tweens.ToArray()) {
                try {
                    t.Advance(deltaTime);
                } catch (Exception e) {
                    // As DOTween's safe mode: a failing tween is dropped, the others go on; the
                    // error is reported like an engine message's.
                    EngineHost.Exceptions.Add(e);
                    Debug.LogError("DOTween: a tween failed and was killed: " + e.GetType().Name + ": " + e.Message);
                    t.active = false;
                    t.Deactivate();
                }
            }
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        static void Clear() {
            foreach (Tween t in tweens) t.active = false;
            tweens.Clear();
            driver = null;
        }

        internal static float LerpFloat(float a, float b, float p) {
            return a + (b - a) * p;
        }

        internal static Vector2 LerpVector2(Vector2 a, Vector2 b, float p) {
            return new Vector2(a.x + (b.x - a.x) * p, a.y + (b.y - a.y) * p);
        }

        internal static Color LerpColor(Color a, Color b, float p) {
            return new Color(a.r + (b.r - a.r) * p, a.g + (b.g - a.g) * p, a.b + (b.b - a.b) * p, a.a + (b.a - a.a) * p);
        }
    }

    public static class TweenSettingsExtensions {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween {
            if (t != null) t.delay = Math.Max(0, delay);
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween {
            if (t != null) t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween {
            if (t != null) t.loopType = loopType;
            return t.SetLoops(loops);
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null) t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null) t.onKill = action;
            return t;
        }

        public static T OnStepComplete<T>(this T t, TweenCallback action) where T : Tween {
            if (t != null) t.onStepComplete = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t) {
            s.Add(s.Duration, t);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t) {
            s.Add(s.lastInsert, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t) {
            s.Add(atPosition, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval) {
            s.intervalEnd = s.Duration + interval;
            return s;
        }
    }

    public static class TweenExtensions {
        // No-op on null, on dead tweens and on tweens nested in a sequence.
        public static void Kill(this Tween t, bool complete = false) {
            if (t != null && t.parent == null) t.DoKill(complete);
        }

        public static T Pause<T>(this T t) where T : Tween {
            if (t != null) t.playing = false;
            return t;
        }

        public static T Play<T>(this T t) where T : Tween {
            if (t != null) t.playing = true;
            return t;
        }

        public static void Restart(this Tween t, bool includeDelay = true, float changeDelayTo = -1) {
            if (t == null || !t.active || t.parent != null) return;
            if (changeDelayTo >= 0) t.delay = changeDelayTo;
            t.DoRewind(includeDelay);
            t.playing = true;
        }

        // Back to the start values, paused.
        public static void Rewind(this Tween t, bool includeDelay = true) {
            if (t != null && t.active && t.parent == null) t.DoRewind(includeDelay);
        }

        public static bool IsPlaying(this Tween t) {
            return t != null && t.active && t.playing;
        }
    }
}

namespace DG.Tweening.Core {

    // The hidden object's component that advances all tweens once a frame.
    public class DOTweenComponent : MonoBehaviour {
        private void Update() {
            DOTween.Step(Time.deltaTime);
        }
    }
}
