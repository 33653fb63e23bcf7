// Stand-in for DG.Tweening.Core.Easing.EaseManager (DOTween): the easing curves on a 0..1 time fraction.
using System;

namespace DG.Tweening.Core.Easing
{
    internal static class EaseManager
    {
        /// <summary>
        /// Back eases always use this overshoot here; DOTween reads it from each tween's overshoot
        /// setting, where this value is only the default.
        /// </summary>
        const double Overshoot = 1.70158;

        /// <summary>
        /// Takes the elapsed fraction of the tween directly, whereas DOTween's Evaluate takes
        /// elapsed time, duration, overshoot or amplitude, period and a custom ease function.
        /// </summary>
        internal static float Evaluate(Ease ease, float t)
        {
            double x = t;
            switch (ease)
            {
                case Ease.Linear: return t;
                case Ease.InSine: return (float)(1 - Math.Cos(x * Math.PI / 2));
                case Ease.OutSine: return (float)Math.Sin(x * Math.PI / 2);
                case Ease.InOutSine: return (float)(-0.5 * (Math.Cos(Math.PI * x) - 1));
                case Ease.InQuad: return (float)(x * x);
                case Ease.Unset:
                case Ease.OutQuad: return (float)(x * (2 - x));
                case Ease.InOutQuad: return (float)(x < 0.5 ? 2 * x * x : -1 + (4 - 2 * x) * x);
                case Ease.InCubic: return (float)(x * x * x);
                case Ease.OutCubic: return (float)(Math.Pow(x - 1, 3) + 1);
                case Ease.InOutCubic: return (float)(x < 0.5 ? 4 * x * x * x : 1 + 4 * Math.Pow(x - 1, 3));
                case Ease.InQuart: return (float)Math.Pow(x, 4);
                case Ease.OutQuart: return (float)(1 - Math.Pow(x - 1, 4));
                case Ease.InOutQuart: return (float)(x < 0.5 ? 8 * Math.Pow(x, 4) : 1 - 8 * Math.Pow(x - 1, 4));
                case Ease.InQuint: return (float)Math.Pow(x, 5);
                case Ease.OutQuint: return (float)(1 + Math.Pow(x - 1, 5));
                case Ease.InOutQuint: return (float)(x < 0.5 ? 16 * Math.Pow(x, 5) : 1 + 16 * Math.Pow(x - 1, 5));
                case Ease.InExpo: return x <= 0 ? 0f : (float)Math.Pow(2, 10 * (x - 1));
                case Ease.OutExpo: return x >= 1 ? 1f : (float)(1 - Math.Pow(2, -10 * x));
                case Ease.InOutExpo:
                    if (x <= 0) return 0f;
                    if (x >= 1) return 1f;
                    return (float)(x < 0.5 ? 0.5 * Math.Pow(2, 20 * x - 10) : 1 - 0.5 * Math.Pow(2, -20 * x + 10));
                case Ease.InCirc: return (float)(1 - Math.Sqrt(Math.Max(0, 1 - x * x)));
                case Ease.OutCirc: return (float)Math.Sqrt(Math.Max(0, 1 - (x - 1) * (x - 1)));
                case Ease.InOutCirc:
                    return (float)(x < 0.5 ? 0.5 * (1 - Math.Sqrt(Math.Max(0, 1 - 4 * x * x)))
                                           : 0.5 * (Math.Sqrt(Math.Max(0, 1 - Math.Pow(2 * x - 2, 2))) + 1));
                case Ease.InElastic: return (float)InElastic(x, 0.3);
                case Ease.OutElastic: return (float)(1 - InElastic(1 - x, 0.3));
                case Ease.InOutElastic:
                    return (float)(x < 0.5 ? 0.5 * InElastic(2 * x, 0.45) : 1 - 0.5 * InElastic(2 - 2 * x, 0.45));
                case Ease.InBack: return (float)(x * x * ((Overshoot + 1) * x - Overshoot));
                case Ease.OutBack: { double y = x - 1; return (float)(y * y * ((Overshoot + 1) * y + Overshoot) + 1); }
                case Ease.InOutBack:
                {
                    double s = Overshoot * 1.525;
                    return (float)(x < 0.5 ? 0.5 * (4 * x * x * ((s + 1) * 2 * x - s))
                                           : 0.5 * (Math.Pow(2 * x - 2, 2) * ((s + 1) * (2 * x - 2) + s) + 2));
                }
                case Ease.InBounce: return (float)(1 - OutBounce(1 - x));
                case Ease.OutBounce: return (float)OutBounce(x);
                case Ease.InOutBounce: return (float)(x < 0.5 ? 0.5 * (1 - OutBounce(1 - 2 * x)) : 0.5 * OutBounce(2 * x - 1) + 0.5);
                // Any other ease comes out linear here; in DOTween, Flash eases and custom curves
                // have their own shapes.
                default: return t;
            }
        }

        /// <summary>
        /// Elastic curves here use amplitude 1 and the fixed period passed in (0.3, or 0.45 for
        /// in-out); DOTween takes amplitude and period from the tween's own settings.
        /// </summary>
        static double InElastic(double x, double period)
        {
            if (x <= 0) return 0;
            if (x >= 1) return 1;
            double s = period / 4;
            return -(Math.Pow(2, 10 * (x - 1)) * Math.Sin((x - 1 - s) * 2 * Math.PI / period));
        }

        static double OutBounce(double x)
        {
            const double n = 7.5625, d = 2.75;
            if (x < 1 / d) return n * x * x;
            if (x < 2 / d) { x -= 1.5 / d; return n * x * x + 0.75; }
            if (x < 2.5 / d) { x -= 2.25 / d; return n * x * x + 0.9375; }
            x -= 2.625 / d;
            return n * x * x + 0.984375;
        }
    }
}
