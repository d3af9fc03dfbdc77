// Stand-in for DOTween's tweener core and value plugins (DG.Tweening.Core, DG.Tweening.Plugins*): how each value type moves.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core;
using DG.Tweening.Plugins.Core.PathCore;
using DG.Tweening.Plugins.Options;
using UnityEngine;

namespace DG.Tweening.Core
{
    public class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct, IPlugOptions
    {
        public T2 startValue, endValue, changeValue;
        public TPlugOptions plugOptions;
        public DOGetter<T1> getter;
        public DOSetter<T1> setter;
        internal readonly ABSTweenPlugin<T1, T2, TPlugOptions> tweenPlugin;

        internal TweenerCore(DOGetter<T1> getter, DOSetter<T1> setter, T2 endValue, float duration, ABSTweenPlugin<T1, T2, TPlugOptions> plugin)
        {
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration < 0f ? 0f : duration;
            tweenPlugin = plugin;
        }

        internal override bool Startup()
        {
            try
            {
                startValue = tweenPlugin.ConvertToStartValue(this, getter());
                if (isRelative)
                    tweenPlugin.SetRelativeEndValue(this);
                tweenPlugin.SetChangeValue(this);
                return true;
            }
            catch (Exception e) when (DOTween.useSafeMode)
            {
                Debug.LogWarning($"DOTWEEN ► Target or field is missing/null ({e.GetType().Name}: {e.Message}) ► the tween was killed");
                return false;
            }
        }

        internal override void ApplyValue(float easedPercent, int increments) => setter(tweenPlugin.Evaluate(this, easedPercent, increments));
    }
}

namespace DG.Tweening.Plugins.Options
{
    public interface IPlugOptions
    {
        void Reset();
    }

    public struct FloatOptions : IPlugOptions
    {
        public bool snapping;
        public void Reset() => snapping = false;
    }

    public struct VectorOptions : IPlugOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
        public void Reset() => this = default;
    }

    public struct ColorOptions : IPlugOptions
    {
        public bool alphaOnly;
        public void Reset() => alphaOnly = false;
    }

    public struct QuaternionOptions : IPlugOptions
    {
        public RotateMode rotateMode;
        public AxisConstraint axisConstraint;
        public Vector3 up;
        public void Reset() => this = default;
    }

    public struct PathOptions : IPlugOptions
    {
        public PathMode mode;
        public bool isClosedPath;
        public void Reset() => this = default;
    }

    public struct Vector3ArrayOptions : IPlugOptions
    {
        public AxisConstraint axisConstraint;
        public bool snapping;
        internal float[] durations;
        public void Reset() => this = default;
    }
}

namespace DG.Tweening.Plugins.Core
{
    public abstract class ABSTweenPlugin<T1, T2, TPlugOptions> where TPlugOptions : struct, IPlugOptions
    {
        internal abstract T2 ConvertToStartValue(TweenerCore<T1, T2, TPlugOptions> t, T1 value);
        internal abstract void SetRelativeEndValue(TweenerCore<T1, T2, TPlugOptions> t);
        internal abstract void SetChangeValue(TweenerCore<T1, T2, TPlugOptions> t);

        /// <summary>The value at an eased percentage of the current loop, plus whole changes for incremental loops.</summary>
        internal abstract T1 Evaluate(TweenerCore<T1, T2, TPlugOptions> t, float e, int increments);
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>A path through waypoints, started from the target's position; points are found by distance along it.</summary>
    public class Path
    {
        public PathType type;
        public int subdivisionsXSegment;
        public Vector3[] wps;
        public float length;
        private Vector3[] _points;
        private float[] _dists;

        /// <summary>
        /// The gizmo color is ignored in this stub, while in DOTween it sets the color used to draw
        /// the path in the editor.
        /// </summary>
        public Path(PathType type, Vector3[] waypoints, int subdivisionsXSegment, Color? gizmoColor = null)
        {
            this.type = type;
            this.subdivisionsXSegment = Math.Max(1, subdivisionsXSegment);
            wps = waypoints ?? Array.Empty<Vector3>();
        }

        internal Path StartFrom(Vector3 start)
        {
            var full = new List<Vector3> { start };
            full.AddRange(wps);
            var path = new Path(type, wps, subdivisionsXSegment);
            var pts = new List<Vector3> { start };
            for (int i = 0; i < full.Count - 1; i++)
            {
                if (type != PathType.CatmullRom)
                {
                    pts.Add(full[i + 1]);
                    continue;
                }
                Vector3 p0 = full[Math.Max(0, i - 1)], p1 = full[i], p2 = full[i + 1], p3 = full[Math.Min(full.Count - 1, i + 2)];
                for (int s = 1; s <= subdivisionsXSegment; s++)
                    pts.Add(s == subdivisionsXSegment ? p2 : CatmullRom(p0, p1, p2, p3, s / (float)subdivisionsXSegment));
            }
            path._points = pts.ToArray();
            path._dists = new float[pts.Count];
            for (int i = 1; i < pts.Count; i++)
                path._dists[i] = path._dists[i - 1] + Vector3.Distance(pts[i - 1], pts[i]);
            path.length = path._dists[pts.Count - 1];
            return path;
        }

        private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
        {
            float t2 = t * t, t3 = t2 * t;
            return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
        }

        internal Vector3 GetPoint(float perc)
        {
            if (perc >= 1f || length <= 0f)
                return _points[_points.Length - 1];
            float d = Math.Max(0f, perc) * length;
            int i = 1;
            while (i < _dists.Length - 1 && _dists[i] < d)
                i++;
            float seg = _dists[i] - _dists[i - 1];
            return seg <= 0f ? _points[i] : Vector3.LerpUnclamped(_points[i - 1], _points[i], (d - _dists[i - 1]) / seg);
        }
    }
}

namespace DG.Tweening.Plugins
{

    internal sealed class FloatPlugin : ABSTweenPlugin<float, float, FloatOptions>
    {
        internal static readonly FloatPlugin Instance = new FloatPlugin();
        internal override float ConvertToStartValue(TweenerCore<float, float, FloatOptions> t, float value) => value;
        internal override void SetRelativeEndValue(TweenerCore<float, float, FloatOptions> t) => t.endValue += t.startValue;
        internal override void SetChangeValue(TweenerCore<float, float, FloatOptions> t) => t.changeValue = t.endValue - t.startValue;

        internal override float Evaluate(TweenerCore<float, float, FloatOptions> t, float e, int increments)
        {
            float v = e >= 1f && increments == 0 ? t.endValue : t.startValue + t.changeValue * (increments + e);
            return t.plugOptions.snapping ? (float)Math.Round(v) : v;
        }
    }

    internal sealed class Vector2Plugin : ABSTweenPlugin<Vector2, Vector2, VectorOptions>
    {
        internal static readonly Vector2Plugin Instance = new Vector2Plugin();
        internal override Vector2 ConvertToStartValue(TweenerCore<Vector2, Vector2, VectorOptions> t, Vector2 value) => value;
        internal override void SetRelativeEndValue(TweenerCore<Vector2, Vector2, VectorOptions> t) => t.endValue += t.startValue;
        internal override void SetChangeValue(TweenerCore<Vector2, Vector2, VectorOptions> t) => t.changeValue = t.endValue - t.startValue;

        internal override Vector2 Evaluate(TweenerCore<Vector2, Vector2, VectorOptions> t, float e, int increments)
        {
            Vector2 v = e >= 1f && increments == 0 ? t.endValue : t.startValue + t.changeValue * (increments + e);
            if (t.plugOptions.snapping)
                v = new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y));
            var axis = t.plugOptions.axisConstraint;
            if (axis == AxisConstraint.None)
                return v;
            Vector2 cur = t.getter();
            if (axis == AxisConstraint.X)
                cur.x = v.x;
            else if (axis == AxisConstraint.Y)
                cur.y = v.y;
            return cur;
        }
    }

    internal sealed class Vector3Plugin : ABSTweenPlugin<Vector3, Vector3, VectorOptions>
    {
        internal static readonly Vector3Plugin Instance = new Vector3Plugin();
        internal override Vector3 ConvertToStartValue(TweenerCore<Vector3, Vector3, VectorOptions> t, Vector3 value) => value;
        internal override void SetRelativeEndValue(TweenerCore<Vector3, Vector3, VectorOptions> t) => t.endValue += t.startValue;
        internal override void SetChangeValue(TweenerCore<Vector3, Vector3, VectorOptions> t) => t.changeValue = t.endValue - t.startValue;

        internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3, VectorOptions> t, float e, int increments)
        {
            Vector3 v = e >= 1f && increments == 0 ? t.endValue : t.startValue + t.changeValue * (increments + e);
            if (t.plugOptions.snapping)
                v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            var axis = t.plugOptions.axisConstraint;
            if (axis == AxisConstraint.None)
                return v;
            Vector3 cur = t.getter();
            if (axis == AxisConstraint.X)
                cur.x = v.x;
            else if (axis == AxisConstraint.Y)
                cur.y = v.y;
            else if (axis == AxisConstraint.Z)
                cur.z = v.z;
            return cur;
        }
    }

    internal sealed class ColorPlugin : ABSTweenPlugin<Color, Color, ColorOptions>
    {
        internal static readonly ColorPlugin Instance = new ColorPlugin();
        internal override Color ConvertToStartValue(TweenerCore<Color, Color, ColorOptions> t, Color value) => value;
        internal override void SetRelativeEndValue(TweenerCore<Color, Color, ColorOptions> t) => t.endValue = Add(t.endValue, t.startValue, 1f);
        internal override void SetChangeValue(TweenerCore<Color, Color, ColorOptions> t) => t.changeValue = Add(t.endValue, t.startValue, -1f);

        private static Color Add(Color a, Color b, float k) => new Color(a.r + b.r * k, a.g + b.g * k, a.b + b.b * k, a.a + b.a * k);

        internal override Color Evaluate(TweenerCore<Color, Color, ColorOptions> t, float e, int increments)
        {
            Color v = e >= 1f && increments == 0 ? t.endValue : Add(t.startValue, t.changeValue, increments + e);
            if (!t.plugOptions.alphaOnly)
                return v;
            Color cur = t.getter();
            cur.a = v.a;
            return cur;
        }
    }

    /// <summary>Rotations tween their euler angles: the shortest way (Fast) or the whole difference (FastBeyond360).</summary>
    internal sealed class QuaternionPlugin : ABSTweenPlugin<Quaternion, Vector3, QuaternionOptions>
    {
        internal static readonly QuaternionPlugin Instance = new QuaternionPlugin();
        internal override Vector3 ConvertToStartValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, Quaternion value) => value.eulerAngles;
        internal override void SetRelativeEndValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t) => t.endValue += t.startValue;

        internal override void SetChangeValue(TweenerCore<Quaternion, Vector3, QuaternionOptions> t)
        {
            Vector3 c = t.endValue - t.startValue;
            if (t.plugOptions.rotateMode == RotateMode.Fast && !t.isRelative)
                c = new Vector3(Shortest(c.x), Shortest(c.y), Shortest(c.z));
            t.changeValue = c;
        }

        private static float Shortest(float a)
        {
            a %= 360f;
            return a > 180f ? a - 360f : a < -180f ? a + 360f : a;
        }

        internal override Quaternion Evaluate(TweenerCore<Quaternion, Vector3, QuaternionOptions> t, float e, int increments) =>
            Quaternion.Euler(e >= 1f && increments == 0 ? t.endValue : t.startValue + t.changeValue * (increments + e));
    }

    internal sealed class PathPlugin : ABSTweenPlugin<Vector3, Path, PathOptions>
    {
        internal static readonly PathPlugin Instance = new PathPlugin();
        internal override Path ConvertToStartValue(TweenerCore<Vector3, Path, PathOptions> t, Vector3 value) => t.endValue.StartFrom(value);
        internal override void SetRelativeEndValue(TweenerCore<Vector3, Path, PathOptions> t) { }
        internal override void SetChangeValue(TweenerCore<Vector3, Path, PathOptions> t) => t.changeValue = t.startValue;
        internal override Vector3 Evaluate(TweenerCore<Vector3, Path, PathOptions> t, float e, int increments) => t.startValue.GetPoint(e);
    }

    /// <summary>Runs through a list of offsets from the start value, one segment after another (shakes end back at the start).</summary>
    internal sealed class Vector3ArrayPlugin : ABSTweenPlugin<Vector3, Vector3[], Vector3ArrayOptions>
    {
        internal static readonly Vector3ArrayPlugin Instance = new Vector3ArrayPlugin();

        internal override Vector3[] ConvertToStartValue(TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t, Vector3 value)
        {
            var start = new Vector3[t.endValue.Length + 1];
            start[0] = value;
            for (int i = 0; i < t.endValue.Length; i++)
                start[i + 1] = value + t.endValue[i];
            return start;
        }

        internal override void SetRelativeEndValue(TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t) { }
        internal override void SetChangeValue(TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t) => t.changeValue = t.startValue;

        internal override Vector3 Evaluate(TweenerCore<Vector3, Vector3[], Vector3ArrayOptions> t, float e, int increments)
        {
            var pts = t.startValue;
            var durs = t.plugOptions.durations;
            float total = 0f;
            foreach (var d in durs)
                total += d;
            float at = e * total, sum = 0f;
            Vector3 v = pts[pts.Length - 1];
            for (int i = 0; i < durs.Length; i++)
            {
                if (at <= sum + durs[i] && e < 1f)
                {
                    v = Vector3.LerpUnclamped(pts[i], pts[i + 1], durs[i] <= 0f ? 1f : (at - sum) / durs[i]);
                    break;
                }
                sum += durs[i];
            }
            if (t.plugOptions.snapping)
                v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            return v;
        }
    }
}
