// Stand-in helper for HOTween's easing equations (headless; see README).
using System;

namespace Holoville.HOTween.Core
{
    internal static class HOTweenEase
    {
        // t in 0..1 -> eased progress (Back and Elastic leave 0..1 on the way).
        internal static float Evaluate(EaseType ease, float t)
        {
            if (ease == EaseType.Linear) return t;
            int family = ((int)ease - 1) / 3, kind = ((int)ease - 1) % 3;
            if (kind == 0) return In(family, t);
            if (kind == 1) return 1f - In(family, 1f - t);
            return t < 0.5f ? In(family, t * 2f) * 0.5f : 1f - In(family, 2f - t * 2f) * 0.5f;
        }

        // The "in" curve of each family, in EaseType order: Sine, Quad, Cubic, Quart, Quint, Expo, Circ, Elastic, Back, Bounce.
        private static float In(int family, float t)
        {
            switch (family) {
                case 0: return 1f - (float)Math.Cos(t * Math.PI / 2);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0f ? 0f : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case 7:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    const float p = 0.3f;
                    return -(float)(Math.Pow(2, 10 * (t - 1)) * Math.Sin((t - 1 - p / 4) * 2 * Math.PI / p));
                case 8:
                    const float s = 1.70158f;
                    return t * t * ((s + 1f) * t - s);
                default:
                    return 1f - BounceOut(1f - t);
            }
        }

        private static float BounceOut(float t)
        {
            const float k = 7.5625f;
            if (t < 1f / 2.75f) return k * t * t;
            if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return k * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return k * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        }
    }
}
