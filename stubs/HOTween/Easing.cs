// Stand-in for HOTween's easing equations: the standard Penner curves, written from their formulas.
using System;

namespace Holoville.HOTween
{
    internal static class Easing
    {
        const double BackS = 1.70158;          // overshoot of the Back curves (about 10%)
        const double BackS2 = BackS * 1.525;   // the InOut variant's overshoot
        const double ElasticPeriod = 0.3;      // period of the Elastic curves, in fractions of the duration
        const double ElasticPeriodInOut = 0.45;

        /// <summary>The eased fraction for a time fraction t in [0, 1]: 0 at t = 0 and 1 at t = 1; Back and
        /// Elastic go outside [0, 1] in between.</summary>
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
                case EaseType.Linear: return t;

                case EaseType.EaseInSine: return 1 - Math.Cos(t * Math.PI / 2);
                case EaseType.EaseOutSine: return Math.Sin(t * Math.PI / 2);
                case EaseType.EaseInOutSine: return -(Math.Cos(Math.PI * t) - 1) / 2;

                case EaseType.EaseInQuad: return In(t, 2);
                case EaseType.EaseOutQuad: return Out(t, 2);
                case EaseType.EaseInOutQuad: return InOut(t, 2);
                case EaseType.EaseInCubic: return In(t, 3);
                case EaseType.EaseOutCubic: return Out(t, 3);
                case EaseType.EaseInOutCubic: return InOut(t, 3);
                case EaseType.EaseInQuart: return In(t, 4);
                case EaseType.EaseOutQuart: return Out(t, 4);
                case EaseType.EaseInOutQuart: return InOut(t, 4);
                case EaseType.EaseInQuint: return In(t, 5);
                case EaseType.EaseOutQuint: return Out(t, 5);
                case EaseType.EaseInOutQuint: return InOut(t, 5);

                case EaseType.EaseInExpo: return Math.Pow(2, 10 * t - 10);
                case EaseType.EaseOutExpo: return 1 - Math.Pow(2, -10 * t);
                case EaseType.EaseInOutExpo:
                    return t < 0.5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, -20 * t + 10)) / 2;

                case EaseType.EaseInCirc: return 1 - Math.Sqrt(1 - t * t);
                case EaseType.EaseOutCirc: return Math.Sqrt(1 - (t - 1) * (t - 1));
                case EaseType.EaseInOutCirc:
                    return t < 0.5
                        ? (1 - Math.Sqrt(1 - 4 * t * t)) / 2
                        : (Math.Sqrt(1 - Math.Pow(-2 * t + 2, 2)) + 1) / 2;

                case EaseType.EaseInElastic:
                    return -Math.Pow(2, 10 * t - 10) * Math.Sin((t - 1 - ElasticPeriod / 4) * 2 * Math.PI / ElasticPeriod);
                case EaseType.EaseOutElastic:
                    return Math.Pow(2, -10 * t) * Math.Sin((t - ElasticPeriod / 4) * 2 * Math.PI / ElasticPeriod) + 1;
                case EaseType.EaseInOutElastic:
                {
                    double u = 2 * t - 1, s = ElasticPeriodInOut / 4;
                    double wave = Math.Sin((u - s) * 2 * Math.PI / ElasticPeriodInOut);
                    return u < 0 ? -0.5 * Math.Pow(2, 10 * u) * wave : 0.5 * Math.Pow(2, -10 * u) * wave + 1;
                }

                case EaseType.EaseInBack: return t * t * ((BackS + 1) * t - BackS);
                case EaseType.EaseOutBack:
                {
                    double u = t - 1;
                    return u * u * ((BackS + 1) * u + BackS) + 1;
                }
                case EaseType.EaseInOutBack:
                {
                    double u = 2 * t;
                    if (u < 1) return u * u * ((BackS2 + 1) * u - BackS2) / 2;
                    u -= 2;
                    return (u * u * ((BackS2 + 1) * u + BackS2) + 2) / 2;
                }

                case EaseType.EaseInBounce: return 1 - BounceOut(1 - t);
                case EaseType.EaseOutBounce: return BounceOut(t);
                case EaseType.EaseInOutBounce:
                    return t < 0.5 ? (1 - BounceOut(1 - 2 * t)) / 2 : (1 + BounceOut(2 * t - 1)) / 2;
            }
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
