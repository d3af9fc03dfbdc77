// Stand-in for DOTween's eases (DG.Tweening.Ease, DG.Tweening.Core.Easing.EaseManager): Penner's curves as DOTween computes them.
using System;

namespace DG.Tweening
{
    public enum Ease
    {
        Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo, InCirc, OutCirc, InOutCirc,
        InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce,
        Flash, InFlash, OutFlash, InOutFlash, INTERNAL_Zero, INTERNAL_Custom
    }
}

namespace DG.Tweening.Core.Easing
{
    public static class EaseManager
    {
        private const float PiOver2 = (float)(Math.PI * 0.5);
        private const float TwoPi = (float)(Math.PI * 2);

        /// <summary>The eased share (0 to 1, beyond for overshooting eases) of a tween at this time of its duration.</summary>
        public static float Evaluate(Tween t, float time, float duration, float overshootOrAmplitude, float period) =>
            Evaluate(t.easeType, t.customEase, time, duration, overshootOrAmplitude, period);

        public static float Evaluate(Ease easeType, EaseFunction customEase, float time, float duration, float overshootOrAmplitude, float period)
        {
            if (duration <= 0f)
                return 1f;
            switch (easeType)
            {
                case Ease.Linear:
                    return time / duration;
                case Ease.InSine:
                    return -(float)Math.Cos(time / duration * PiOver2) + 1f;
                case Ease.OutSine:
                    return (float)Math.Sin(time / duration * PiOver2);
                case Ease.InOutSine:
                    return -0.5f * ((float)Math.Cos(Math.PI * time / duration) - 1f);
                case Ease.InQuad:
                    return (time /= duration) * time;
                case Ease.InOutQuad:
                    if ((time /= duration * 0.5f) < 1f)
                        return 0.5f * time * time;
                    return -0.5f * ((--time) * (time - 2f) - 1f);
                case Ease.InCubic:
                    return (time /= duration) * time * time;
                case Ease.OutCubic:
                    return (time = time / duration - 1f) * time * time + 1f;
                case Ease.InOutCubic:
                    if ((time /= duration * 0.5f) < 1f)
                        return 0.5f * time * time * time;
                    return 0.5f * ((time -= 2f) * time * time + 2f);
                case Ease.InQuart:
                    return (time /= duration) * time * time * time;
                case Ease.OutQuart:
                    return -((time = time / duration - 1f) * time * time * time - 1f);
                case Ease.InOutQuart:
                    if ((time /= duration * 0.5f) < 1f)
                        return 0.5f * time * time * time * time;
                    return -0.5f * ((time -= 2f) * time * time * time - 2f);
                case Ease.InQuint:
                    return (time /= duration) * time * time * time * time;
                case Ease.OutQuint:
                    return (time = time / duration - 1f) * time * time * time * time + 1f;
                case Ease.InOutQuint:
                    if ((time /= duration * 0.5f) < 1f)
                        return 0.5f * time * time * time * time * time;
                    return 0.5f * ((time -= 2f) * time * time * time * time + 2f);
                case Ease.InExpo:
                    return time == 0f ? 0f : (float)Math.Pow(2, 10 * (time / duration - 1));
                case Ease.OutExpo:
                    return time == duration ? 1f : -(float)Math.Pow(2, -10 * time / duration) + 1f;
                case Ease.InOutExpo:
                    if (time == 0f)
                        return 0f;
                    if (time == duration)
                        return 1f;
                    if ((time /= duration * 0.5f) < 1f)
                        return 0.5f * (float)Math.Pow(2, 10 * (time - 1));
                    return 0.5f * (-(float)Math.Pow(2, -10 * --time) + 2f);
                case Ease.InCirc:
                    return -((float)Math.Sqrt(1 - (time /= duration) * time) - 1f);
                case Ease.OutCirc:
                    return (float)Math.Sqrt(1 - (time = time / duration - 1f) * time);
                case Ease.InOutCirc:
                    if ((time /= duration * 0.5f) < 1f)
                        return -0.5f * ((float)Math.Sqrt(1 - time * time) - 1f);
                    return 0.5f * ((float)Math.Sqrt(1 - (time -= 2f) * time) + 1f);
                case Ease.InElastic:
                case Ease.OutElastic:
                case Ease.InOutElastic:
                    return Elastic(easeType, time, duration, overshootOrAmplitude, period);
                case Ease.InBack:
                    return (time /= duration) * time * ((overshootOrAmplitude + 1f) * time - overshootOrAmplitude);
                case Ease.OutBack:
                    return (time = time / duration - 1f) * time * ((overshootOrAmplitude + 1f) * time + overshootOrAmplitude) + 1f;
                case Ease.InOutBack:
                    overshootOrAmplitude *= 1.525f;
                    if ((time /= duration * 0.5f) < 1f)
                        return 0.5f * (time * time * ((overshootOrAmplitude + 1f) * time - overshootOrAmplitude));
                    return 0.5f * ((time -= 2f) * time * ((overshootOrAmplitude + 1f) * time + overshootOrAmplitude) + 2f);
                case Ease.InBounce:
                    return 1f - BounceOut(duration - time, duration);
                case Ease.OutBounce:
                    return BounceOut(time, duration);
                case Ease.InOutBounce:
                    return time < duration * 0.5f ? (1f - BounceOut(duration - time * 2f, duration)) * 0.5f : BounceOut(time * 2f - duration, duration) * 0.5f + 0.5f;
                case Ease.INTERNAL_Zero:
                    return 1f;
                // With no custom ease set, this stub returns the linear share time / duration.
                // DOTween calls the custom ease delegate without a null check, so a missing one
                // fails there.
                case Ease.INTERNAL_Custom:
                    return customEase?.Invoke(time, duration, overshootOrAmplitude, period) ?? time / duration;
                // DOTween gives the four Flash eases their own flashing curve, shaped by
                // overshootOrAmplitude and period. In this stub they fall back to OutQuad, so both
                // of those arguments are ignored for them.
                default:
                    // OutQuad, and the default curve for Unset and the Flash eases.
                    return -(time /= duration) * (time - 2f);
            }
        }

        private static float BounceOut(float time, float duration)
        {
            if ((time /= duration) < 1f / 2.75f)
                return 7.5625f * time * time;
            if (time < 2f / 2.75f)
                return 7.5625f * (time -= 1.5f / 2.75f) * time + 0.75f;
            if (time < 2.5f / 2.75f)
                return 7.5625f * (time -= 2.25f / 2.75f) * time + 0.9375f;
            return 7.5625f * (time -= 2.625f / 2.75f) * time + 0.984375f;
        }

        private static float Elastic(Ease easeType, float time, float duration, float amplitude, float period)
        {
            if (time == 0f)
                return 0f;
            bool inOut = easeType == Ease.InOutElastic;
            if ((time /= inOut ? duration * 0.5f : duration) == (inOut ? 2f : 1f))
                return 1f;
            if (period == 0f)
                period = inOut ? duration * (0.3f * 1.5f) : duration * 0.3f;
            float s;
            if (amplitude < 1f)
            {
                amplitude = 1f;
                s = period / 4f;
            }
            else
                s = period / TwoPi * (float)Math.Asin(1f / amplitude);
            if (easeType == Ease.OutElastic)
                return amplitude * (float)Math.Pow(2, -10 * time) * (float)Math.Sin((time * duration - s) * TwoPi / period) + 1f;
            if (easeType == Ease.InElastic || time < 1f)
            {
                float k = easeType == Ease.InElastic ? 1f : 0.5f;
                return -k * (amplitude * (float)Math.Pow(2, 10 * (time -= 1f)) * (float)Math.Sin((time * duration - s) * TwoPi / period));
            }
            return amplitude * (float)Math.Pow(2, -10 * (time -= 1f)) * (float)Math.Sin((time * duration - s) * TwoPi / period) * 0.5f + 1f;
        }
    }
}
