/*
 * Turns each EaseType into a function of t, and samples that function into an AnimationCurve that
 * customEase reads to move between two values. Ease picks the function. Most out shapes are
 * written as 1 minus the in shape run backwards, and in-out shapes go through InOut. OutBounce,
 * InBack and InElastic are the shared building blocks. GetCurve evaluates the chosen function at
 * evenly spaced t and sets each key's tangents from a finite-difference slope, so the curve
 * follows the shape between keys. Each call builds a new curve and nothing is cached.
 */
using System;
using UnityEngine;

namespace Summoner
{
    /// <summary>
    /// The easing shapes a curve library lists; each goes from 0 at t 0 to 1 at t 1, except punch,
    /// which kicks out and settles back to 0.
    /// </summary>
    public enum EaseType
    {
        linear,
        easeInQuad,
        easeOutQuad,
        easeInOutQuad,
        easeInCubic,
        easeOutCubic,
        easeInOutCubic,
        easeInQuart,
        easeOutQuart,
        easeInOutQuart,
        easeInQuint,
        easeOutQuint,
        easeInOutQuint,
        easeInSine,
        easeOutSine,
        easeInOutSine,
        easeInExpo,
        easeOutExpo,
        easeInOutExpo,
        easeInCirc,
        easeOutCirc,
        easeInOutCirc,
        spring,
        easeInBounce,
        easeOutBounce,
        easeInOutBounce,
        easeInBack,
        easeOutBack,
        easeInOutBack,
        easeInElastic,
        easeOutElastic,
        easeInOutElastic,
        punch
    }

    /// <summary>
    /// Eases between two values along a curve, and builds the curve of each easing shape by sampling
    /// it into keys.
    /// </summary>
    public class EaseFunction
    {
        /// <summary>
        /// Key spacing: 40 intervals give 41 keys, at t = 0, 0.025, 0.05, … 1.
        /// </summary>
        const int Samples = 40;

        /// <summary>
        /// From start to end along the curve: the curve's value at t is the share of the way.
        /// </summary>
        public float customEase(float start, float end, float value, AnimationCurve curve)
        {
            // The curve's value is not clamped, so back, elastic and spring shapes carry the
            // result past start or end. Example: start 10, end 20 and a curve value of 0.5 give
            // 15, while a value of 1.1 gives 21.
            return start + (end - start) * curve.Evaluate(value);
        }

        public AnimationCurve GetCurve(EaseType type)
        {
            Func<float, float> ease = Ease(type);
            var keys = new Keyframe[Samples + 1];
            // h is half a key spacing (0.0125), so an interior slope is taken over one full
            // spacing of 0.025, centred on the key.
            const float h = 0.5f / Samples;
            for (int i = 0; i <= Samples; i++)
            {
                float t = (float)i / Samples;
                // Tangents from the shape's slope around the key, one-sided at the ends.
                float slope = (ease(Mathf.Min(t + h, 1f)) - ease(Mathf.Max(t - h, 0f))) / (Mathf.Min(t + h, 1f) - Mathf.Max(t - h, 0f));
                // Example for easeInQuad at t 0.5: (0.5125² − 0.4875²) / 0.025 = 0.025 / 0.025 =
                // 1, which matches the exact slope 2t. Using the same value for the in and out
                // tangent keeps the curve smooth through each key.
                keys[i] = new Keyframe(t, ease(t), slope, slope);
            }
            return new AnimationCurve(keys);
        }

        /// <summary>
        /// The first half runs easeIn on doubled t and halves the result; the second half mirrors
        /// it about (0.5, 0.5). With a quad, t 0.25 gives 0.5²/2 = 0.125 and t 0.75 gives 1 − 0.125
        /// = 0.875. Both halves meet at 0.5 only when easeIn(1) is 1.
        /// </summary>
        static float InOut(Func<float, float> easeIn, float t)
        {
            return t < 0.5f ? easeIn(t * 2f) / 2f : 1f - easeIn((1f - t) * 2f) / 2f;
        }

        /// <summary>
        /// Four parabolic arcs split at 1/2.75, 2/2.75 and 2.5/2.75. Because 2.75² = 7.5625, each
        /// arc reaches exactly 1 at its segment's edges and dips to 0.75, 0.9375 and 0.984375 at
        /// its centre, so the bounces shrink.
        /// </summary>
        static float OutBounce(float t)
        {
            if (t < 1f / 2.75f) return 7.5625f * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }

        /// <summary>
        /// s sets the overshoot. With the default s, (s+1)t³ − st² dips to about −0.1 near t 0.42
        /// before rising to 1 at t 1.
        /// </summary>
        static float InBack(float t, float s = 1.70158f)
        {
            return t * t * ((s + 1f) * t - s);
        }

        /// <summary>p is the period: 0.3 for in and out, 0.45 for in-out, as in the standard equations.</summary>
        static float InElastic(float t, float p = 0.3f)
        {
            // The formula gives 2^−10 rather than 0 at t 0, so both ends are returned as given to
            // make 0 exact. Any t outside 0 to 1 passes through unchanged.
            if (t <= 0f || t >= 1f) return t;
            return -Mathf.Pow(2f, 10f * (t - 1f)) * Mathf.Sin((t - 1f - p / 4f) * 2f * Mathf.PI / p);
        }

        static Func<float, float> Ease(EaseType type)
        {
            switch (type)
            {
                // Cases not listed here, linear among them, fall to the default identity.
                case EaseType.easeInQuad: return t => t * t;
                case EaseType.easeOutQuad: return t => 1f - (1f - t) * (1f - t);
                case EaseType.easeInOutQuad: return t => InOut(x => x * x, t);
                case EaseType.easeInCubic: return t => t * t * t;
                case EaseType.easeOutCubic: return t => 1f - Mathf.Pow(1f - t, 3f);
                case EaseType.easeInOutCubic: return t => InOut(x => x * x * x, t);
                case EaseType.easeInQuart: return t => Mathf.Pow(t, 4f);
                case EaseType.easeOutQuart: return t => 1f - Mathf.Pow(1f - t, 4f);
                case EaseType.easeInOutQuart: return t => InOut(x => Mathf.Pow(x, 4f), t);
                case EaseType.easeInQuint: return t => Mathf.Pow(t, 5f);
                case EaseType.easeOutQuint: return t => 1f - Mathf.Pow(1f - t, 5f);
                case EaseType.easeInOutQuint: return t => InOut(x => Mathf.Pow(x, 5f), t);
                case EaseType.easeInSine: return t => 1f - Mathf.Cos(t * Mathf.PI / 2f);
                case EaseType.easeOutSine: return t => Mathf.Sin(t * Mathf.PI / 2f);
                case EaseType.easeInOutSine: return t => (1f - Mathf.Cos(t * Mathf.PI)) / 2f;
                // These guards make the ends exact: 2^(10(t−1)) is about 0.00098 at t 0, not 0,
                // and the out form likewise misses 1 at t 1.
                case EaseType.easeInExpo: return t => t <= 0f ? 0f : Mathf.Pow(2f, 10f * (t - 1f));
                case EaseType.easeOutExpo: return t => t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
                case EaseType.easeInOutExpo: return t => InOut(x => x <= 0f ? 0f : Mathf.Pow(2f, 10f * (x - 1f)), t);
                case EaseType.easeInCirc: return t => 1f - Mathf.Sqrt(1f - t * t);
                case EaseType.easeOutCirc: return t => Mathf.Sqrt(1f - (1f - t) * (1f - t));
                case EaseType.easeInOutCirc: return t => InOut(x => 1f - Mathf.Sqrt(1f - x * x), t);
                // The sine term vanishes at t 0, and (1 − t)^2.2 kills it at t 1, where the last
                // factor also becomes 1. The shape therefore starts at 0, ends at 1 and wobbles in
                // between.
                case EaseType.spring: return t => (Mathf.Sin(t * Mathf.PI * (0.2f + 2.5f * t * t * t)) * Mathf.Pow(1f - t, 2.2f) + t) * (1f + 1.2f * (1f - t));
                case EaseType.easeInBounce: return t => 1f - OutBounce(1f - t);
                case EaseType.easeOutBounce: return OutBounce;
                case EaseType.easeInOutBounce: return t => InOut(x => 1f - OutBounce(1f - x), t);
                case EaseType.easeInBack: return t => InBack(t);
                case EaseType.easeOutBack: return t => 1f - InBack(1f - t);
                // The in-out back uses a larger overshoot, s × 1.525 ≈ 2.595.
                case EaseType.easeInOutBack: return t => InOut(x => InBack(x, 1.70158f * 1.525f), t);
                case EaseType.easeInElastic: return t => InElastic(t);
                case EaseType.easeOutElastic: return t => 1f - InElastic(1f - t);
                case EaseType.easeInOutElastic: return t => InOut(x => InElastic(x, 0.45f), t);
                // 6π gives three full sine waves over 0 to 1, with the amplitude shrinking
                // linearly so the shape starts and ends at 0.
                case EaseType.punch: return t => Mathf.Sin(t * Mathf.PI * 6f) * (1f - t);
                default: return t => t;
            }
        }
    }
}
