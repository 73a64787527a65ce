// Stand-in for HOTween's easing equations: the standard Penner curves, written from their formulas.
using System;

namespace Holoville.HOTween
{
    internal static class Easing
    {
        const double BackS = 1.70158;          // overshoot of the Back curves (about 10%)

        /// <summary>The eased fraction for a time fraction t in [0, 1]: 0 at t = 0 and 1 at t = 1; Back goes
        /// outside [0, 1] in between.</summary>
        internal static float Apply(EaseType ease, float time)
        {
            double t = time;
            if (t <= 0) return 0f;
            if (t >= 1) return 1f;
            return (float)Evaluate(ease, t);
        }

        static double Evaluate(EaseType ease, double t)
        {
            switch (ease)
            {
                case EaseType.EaseOutSine: return Math.Sin(t * Math.PI / 2);
                case EaseType.EaseOutQuad: return Out(t, 2);
                case EaseType.EaseInOutQuad: return InOut(t, 2);
                case EaseType.EaseInCubic: return In(t, 3);
                case EaseType.EaseOutCubic: return Out(t, 3);
                case EaseType.EaseInOutCubic: return InOut(t, 3);
                case EaseType.EaseInExpo: return Math.Pow(2, 10 * t - 10);
                case EaseType.EaseOutExpo: return 1 - Math.Pow(2, -10 * t);
                case EaseType.EaseInBack: return t * t * ((BackS + 1) * t - BackS);
                case EaseType.EaseOutBack:
                {
                    double u = t - 1;
                    return u * u * ((BackS + 1) * u + BackS) + 1;
                }
                case EaseType.EaseOutBounce: return BounceOut(t);
            }
            // Any ease not listed above plays linearly in this stub, unlike HOTween, which gives
            // each of its ease types its own curve.
            return t;
        }

        static double In(double t, int p) { return Math.Pow(t, p); }
        static double Out(double t, int p) { return 1 - Math.Pow(1 - t, p); }
        static double InOut(double t, int p)
        {
            return t < 0.5 ? Math.Pow(2, p - 1) * Math.Pow(t, p) : 1 - Math.Pow(-2 * t + 2, p) / 2;
        }

        static double BounceOut(double t)
        {
            const double n = 7.5625, d = 2.75;
            if (t < 1 / d) return n * t * t;
            if (t < 2 / d) { t -= 1.5 / d; return n * t * t + 0.75; }
            if (t < 2.5 / d) { t -= 2.25 / d; return n * t * t + 0.9375; }
            t -= 2.625 / d;
            return n * t * t + 0.984375;
        }
    }
}
