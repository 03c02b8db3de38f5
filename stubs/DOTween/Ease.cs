// Stand-in for the DOTween library (DG.Tweening): the Ease types the game uses and their curves
// (standard Penner equations over a fraction 0..1).
using System;

namespace DG.Tweening
{
    /// <summary>
    /// Only some of DOTween's Ease values exist here: InExpo, InOutCirc, InElastic, InOutElastic,
    /// InOutBack, the Bounce eases and Flash, InFlash and InOutFlash are absent. From OutExpo on,
    /// the numbers behind these values therefore differ from DOTween's, which matters wherever an
    /// ease is stored or cast as an int.
    /// </summary>
    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine,
        InQuad, OutQuad, InOutQuad,
        InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart,
        InQuint, OutQuint, InOutQuint,
        OutExpo, InOutExpo,
        InCirc, OutCirc,
        OutElastic,
        InBack, OutBack,
        OutFlash,
    }

    static class EaseFunctions
    {
        const float Overshoot = 1.70158f;

        public static float Evaluate(Ease ease, float x)
        {
            if (x <= 0f) return 0f;
            if (x >= 1f) return 1f;
            double t = x;
            switch (ease)
            {
                case Ease.Linear: return x;
                case Ease.InSine: return (float)(1 - Math.Cos(t * Math.PI / 2));
                case Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case Ease.InOutSine: return (float)(-(Math.Cos(Math.PI * t) - 1) / 2);
                case Ease.InQuad: return (float)In(t, 2);
                case Ease.InOutQuad: return (float)InOut(t, 2);
                case Ease.InCubic: return (float)In(t, 3);
                case Ease.OutCubic: return (float)Out(t, 3);
                case Ease.InOutCubic: return (float)InOut(t, 3);
                case Ease.InQuart: return (float)In(t, 4);
                case Ease.OutQuart: return (float)Out(t, 4);
                case Ease.InOutQuart: return (float)InOut(t, 4);
                case Ease.InQuint: return (float)In(t, 5);
                case Ease.OutQuint: return (float)Out(t, 5);
                case Ease.InOutQuint: return (float)InOut(t, 5);
                case Ease.OutExpo: return (float)(1 - Math.Pow(2, -10 * t));
                case Ease.InOutExpo: return (float)(t < 0.5 ? Math.Pow(2, 20 * t - 10) / 2 : (2 - Math.Pow(2, -20 * t + 10)) / 2);
                case Ease.InCirc: return (float)(1 - Math.Sqrt(1 - t * t));
                case Ease.OutCirc: return (float)Math.Sqrt(1 - (t - 1) * (t - 1));
                case Ease.OutElastic: return (float)(Math.Pow(2, -10 * t) * Math.Sin((t * 10 - 0.75) * (2 * Math.PI / 3)) + 1);
                case Ease.InBack: return (float)(t * t * ((Overshoot + 1) * t - Overshoot));
                case Ease.OutBack: { double u = t - 1; return (float)(u * u * ((Overshoot + 1) * u + Overshoot) + 1); }
                case Ease.OutFlash: return (float)(Math.Abs(Math.Sin(t * Math.PI * 4)) * (1 - t) * 0.5 + t);
                default: return (float)Out(t, 2); // Unset and OutQuad (the default ease)
            }
        }

        static double In(double t, int p) => Math.Pow(t, p);
        static double Out(double t, int p) => 1 - Math.Pow(1 - t, p);
        static double InOut(double t, int p) => t < 0.5 ? Math.Pow(2, p - 1) * Math.Pow(t, p) : 1 - Math.Pow(-2 * t + 2, p) / 2;
    }
}
