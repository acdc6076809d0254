// Stand-in for DOTween's shortcut extensions (ShortcutExtensions, DOTweenModuleUI,
// DOTweenModuleAudio): tweens on Unity components, each with the component as its target.
using System;
using System.Text;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace DG.Tweening {

    public static class ShortcutExtensions {
        public static int DOKill(this Component target, bool complete = false) {
            return DOTween.Kill(target, complete);
        }

        // Scale oscillates around its start (vibrato extra swings, negative swings scaled by
        // elasticity), decaying to nothing: it ends where it began.
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) {
            float el = Math.Max(0, Math.Min(1, elasticity));
            return DOTween.Create<Vector3, Vector3, VectorOptions>(target, () => target.localScale, v => target.localScale = v,
                punch, duration, (s, e, p) => {
                    p = Math.Max(0, Math.Min(1, p));
                    float f = (float)Math.Sin(Math.PI * p * (2 * vibrato + 1)) * (1 - p);
                    if (f < 0) f *= el;
                    return new Vector3(s.x + e.x * f, s.y + e.y * f, s.z + e.z * f);
                }).SetEase(Ease.Linear);
        }

        // vibrato*duration random jolts of up to strength (shrinking when fadeOut), then back to
        // the start position.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10,
                float randomness = 90, bool snapping = false, bool fadeOut = true) {
            int n = Math.Max(0, (int)(vibrato * duration));
            Vector3[] offsets = new Vector3[n + 2];
            float angle = UnityEngine.Random.Range(0f, 360f);
            for (int i = 1; i <= n; i++) {
                angle += 180 + UnityEngine.Random.Range(-randomness, randomness);
                float r = strength * (fadeOut ? 1 - (float)i / (n + 1) : 1);
                double rad = angle * Math.PI / 180;
                offsets[i] = new Vector3(r * (float)Math.Cos(rad), r * (float)Math.Sin(rad), 0);
            }
            return DOTween.Create<Vector3, Vector3, VectorOptions>(target, () => target.localPosition, v => target.localPosition = v,
                new Vector3(0, 0, 0), duration, (s, e, p) => {
                    float x = Math.Max(0, Math.Min(1, p)) * (n + 1);
                    int i = Math.Min(n, (int)x);
                    float f = x - i;
                    Vector3 a = offsets[i], b = offsets[i + 1];
                    Vector3 v = new Vector3(s.x + a.x + (b.x - a.x) * f, s.y + a.y + (b.y - a.y) * f, s.z + a.z + (b.z - a.z) * f);
                    return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
                }).SetEase(Ease.Linear);
        }
    }

    public static class DOTweenModuleUI {
        public static TweenerCore<float, float, FloatOptions> DOFade(this CanvasGroup target, float endValue, float duration) {
            return DOTween.Create<float, float, FloatOptions>(target, () => target.alpha, x => target.alpha = x,
                endValue, duration, DOTween.LerpFloat);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) {
            return FadeGraphic(target, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Text target, float endValue, float duration) {
            return FadeGraphic(target, endValue, duration);
        }

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration) {
            return DOTween.Create<Color, Color, ColorOptions>(target, () => target.color, c => target.color = c,
                endValue, duration, DOTween.LerpColor);
        }

        // Types endValue in over the duration, replacing the text that was there when it
        // started character by character (rich-text tags are copied whole, not typed).
        public static Tweener DOText(this Text target, string endValue, float duration, bool richTextEnabled = true,
                ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null) {
            // This stub ignores scrambleMode and scrambleChars and offers only ScrambleMode.None.
            // DOTween can fill the untyped places with scramble characters.
            return DOTween.Create<string, string, FloatOptions>(target, () => target.text ?? "", s => target.text = s,
                endValue ?? "", duration, (from, to, p) => Typed(from, to, Math.Max(0, Math.Min(1, p)), richTextEnabled))
                .SetEase(Ease.Linear);
        }

        // Alpha only: the colour's other channels are read live, so a DOColor may run alongside.
        static TweenerCore<Color, Color, ColorOptions> FadeGraphic(Graphic target, float endValue, float duration) {
            Color end = target.color;
            end.a = endValue;
            var t = DOTween.Create<Color, Color, ColorOptions>(target, () => target.color, c => target.color = c,
                end, duration, (s, e, p) => {
                    Color c = target.color;
                    c.a = s.a + (e.a - s.a) * p;
                    return c;
                });
            t.plugOptions.alphaOnly = true;
            return t;
        }

        static string Typed(string from, string to, float p, bool rich) {
            int visible = 0;
            for (int i = 0; i < to.Length; i++) {
                if (rich && to[i] == '<' && to.IndexOf('>', i) > 0) i = to.IndexOf('>', i);
                else visible++;
            }
            int n = (int)Math.Round(visible * p);
            StringBuilder sb = new StringBuilder();
            for (int i = 0, typed = 0; i < to.Length; i++) {
                if (rich && to[i] == '<' && to.IndexOf('>', i) > 0) {
                    int close = to.IndexOf('>', i);
                    sb.Append(to, i, close - i + 1);
                    i = close;
                } else if (typed < n) {
                    sb.Append(to[i]);
                    typed++;
                } else {
                    break;
                }
            }
            int tail = (int)Math.Round(Math.Max(0, from.Length - n) * (1 - p));
            if (tail > 0) sb.Append(from, Math.Min(n, from.Length), tail);
            return sb.ToString();
        }
    }

    public static class DOTweenModuleAudio {
        public static TweenerCore<float, float, FloatOptions> DOFade(this AudioSource target, float endValue, float duration) {
            return DOTween.Create<float, float, FloatOptions>(target, () => target.volume, x => target.volume = x,
                endValue, duration, DOTween.LerpFloat);
        }

        public static TweenerCore<float, float, FloatOptions> DOSetFloat(this AudioMixer target, string floatName, float endValue, float duration) {
            return DOTween.Create<float, float, FloatOptions>(target, () => {
                float v;
                target.GetFloat(floatName, out v);
                return v;
            }, x => target.SetFloat(floatName, x), endValue, duration, DOTween.LerpFloat);
        }

        // Sends the mixer's running tweens to their end (they are done, so they go).
        public static int DOComplete(this AudioMixer target, bool withCallbacks = false) {
            // withCallbacks is ignored here, while DOTween uses it to decide whether a sequence's
            // inner callbacks fire on completion.
            return DOTween.Kill(target, true);
        }
    }
}
