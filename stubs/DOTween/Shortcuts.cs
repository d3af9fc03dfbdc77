// Stand-in for DOTween's shortcut extensions (transforms, UI, sprites, TextMesh Pro) that the game calls; each targets its component.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static TweenerCore<Vector3, Vector3, VectorOptions> Vec3(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue,
            float duration, AxisConstraint axis, bool snapping, object target)
        {
            var t = DOTween.To(getter, setter, endValue, duration).SetTarget(target);
            t.plugOptions.axisConstraint = axis;
            t.plugOptions.snapping = snapping;
            return t;
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vec3(() => target.position, x => target.position = x, endValue, duration, AxisConstraint.None, snapping, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Vec3(() => target.position, x => target.position = x, new Vector3(0, endValue, 0), duration, AxisConstraint.Y, snapping, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            Vec3(() => target.localPosition, x => target.localPosition = x, endValue, duration, AxisConstraint.None, snapping, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Vec3(() => target.localPosition, x => target.localPosition = x, new Vector3(endValue, 0, 0), duration, AxisConstraint.X, snapping, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) =>
            Vec3(() => target.localPosition, x => target.localPosition = x, new Vector3(0, endValue, 0), duration, AxisConstraint.Y, snapping, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vec3(() => target.localScale, x => target.localScale = x, endValue, duration, AxisConstraint.None, false, target);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration) =>
            DOScale(target, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            var t = new TweenerCore<Quaternion, Vector3, QuaternionOptions>(() => target.localRotation, x => target.localRotation = x, endValue, duration, QuaternionPlugin.Instance);
            t.plugOptions.rotateMode = mode;
            return t.SetTarget(target);
        }

        /// <summary>Shakes the local position around where it is at the start, and ends back there.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f,
            bool snapping = false, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full)
        {
            int n = Math.Max(2, (int)(vibrato * duration));
            var durations = new float[n];
            float sum = 0f;
            for (int i = 0; i < n; i++)
                sum += durations[i] = fadeOut ? duration * (i + 1) / n : duration / n;
            for (int i = 0; i < n; i++)
                durations[i] *= sum > 0f ? duration / sum : 0f;
            var offsets = new Vector3[n];
            float angle = UnityEngine.Random.Range(0f, 360f), magnitude = strength;
            for (int i = 0; i < n - 1; i++)
            {
                if (i > 0)
                    angle = angle - 180f + (randomnessMode == ShakeRandomnessMode.Harmonic ? randomness * 0.5f : UnityEngine.Random.Range(-randomness, randomness));
                float rad = angle * Mathf.Deg2Rad;
                offsets[i] = new Vector3((float)Math.Cos(rad) * magnitude, (float)Math.Sin(rad) * magnitude, 0f);
                if (fadeOut)
                    magnitude -= strength / n;
            }
            var t = new TweenerCore<Vector3, Vector3[], Vector3ArrayOptions>(() => target.localPosition, x => target.localPosition = x, offsets, duration, Vector3ArrayPlugin.Instance);
            t.plugOptions.durations = durations;
            t.plugOptions.snapping = snapping;
            return t.SetTarget(target);
        }

        /// <summary>Moves the position along a path that starts where the transform is and runs through the waypoints.</summary>
        public static TweenerCore<Vector3, Path, PathOptions> DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            var t = new TweenerCore<Vector3, Path, PathOptions>(() => target.position, x => target.position = x,
                new Path(pathType, path, resolution < 1 ? 1 : resolution, gizmoColor), duration, PathPlugin.Instance);
            // The mode is stored, but the path plugin in this stub never reads it; in DOTween it
            // decides how the target is oriented when it looks along the path.
            t.plugOptions.mode = pathMode;
            return t.SetTarget(target);
        }
    }

    public static class DOTweenModuleUI
    {
        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Graphic target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOColor(this Image target, Color endValue, float duration) =>
            DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration) =>
            DOTween.To(() => target.fillAmount, x => target.fillAmount = x, Mathf.Clamp01(endValue), duration).SetTarget(target);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            AnchorPos(target, new Vector2(endValue, 0), duration, AxisConstraint.X, snapping);

        public static TweenerCore<Vector2, Vector2, VectorOptions> DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false) =>
            AnchorPos(target, new Vector2(0, endValue), duration, AxisConstraint.Y, snapping);

        private static TweenerCore<Vector2, Vector2, VectorOptions> AnchorPos(RectTransform target, Vector2 endValue, float duration, AxisConstraint axis, bool snapping)
        {
            var t = DOTween.To(() => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration).SetTarget(target);
            t.plugOptions.axisConstraint = axis;
            t.plugOptions.snapping = snapping;
            return t;
        }
    }

    public static class DOTweenModuleSprite
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this SpriteRenderer target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
    }

    public static class ShortcutExtensionsTMPText
    {
        public static TweenerCore<Color, Color, ColorOptions> DOColor(this TMP_Text target, Color endValue, float duration) =>
            DOTween.To(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this TMP_Text target, float endValue, float duration) =>
            DOTween.ToAlpha(() => target.color, x => target.color = x, endValue, duration).SetTarget(target);
    }
}
