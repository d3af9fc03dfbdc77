// Stand-in for the Unity engine's 2D physics module (UnityEngine): box and circle colliders, overlap queries and trigger messages.
// Shapes are the colliders' world shapes (transform position, rotation and scale, plus offset). Shapes that only
// touch do not overlap; a point on a shape's edge is inside it. Once a frame, before Update (where Unity runs its
// physics step), each pair of live colliders with at least one trigger gets OnTriggerExit2D / OnTriggerEnter2D /
// OnTriggerStay2D. The game adds no Rigidbody2D, so any such pair counts (colliders on one GameObject never meet).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        protected Collider2D() => Physics2D.Register(this);

        /// <summary>In the physics world: not destroyed, enabled, on an active object.</summary>
        internal bool Live => !destroyed && enabled && gameObject_ != null && gameObject_.activeInHierarchy;

        internal abstract Shape2D Shape();

        /// <summary>World-space box around the shape (z from the transform, no depth).</summary>
        public Bounds bounds
        {
            get
            {
                var s = Shape();
                var b = new Bounds();
                b.SetMinMax(new Vector3(s.min.x, s.min.y, transform.position.z), new Vector3(s.max.x, s.max.y, transform.position.z));
                return b;
            }
        }

        public bool OverlapPoint(Vector2 point) => Live && Shape().Contains(point);
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Shape2D Shape()
        {
            Vector2 h = size / 2f, o = offset;
            var t = transform;
            return Shape2D.Polygon(new Vector2[]
            {
                t.TransformPoint(new Vector3(o.x - h.x, o.y - h.y)), t.TransformPoint(new Vector3(o.x + h.x, o.y - h.y)),
                t.TransformPoint(new Vector3(o.x + h.x, o.y + h.y)), t.TransformPoint(new Vector3(o.x - h.x, o.y + h.y))
            });
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Shape2D Shape()
        {
            var s = transform.lossyScale;
            return Shape2D.Circle(transform.TransformPoint(offset), radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y)));
        }
    }

    /// <summary>A convex polygon or a circle in world space, with its bounding box.</summary>
    internal sealed class Shape2D
    {
        private const float Eps = 1e-5f;
        private Vector2[] _points;
        private Vector2 _center;
        private float _radius;
        private float _area;
        public Vector2 min, max;

        public static Shape2D Polygon(Vector2[] points) => new Shape2D
        {
            _points = points,
            _area = Mathf.Abs(Enumerable.Range(0, points.Length).Sum(i => Cross(points[i], points[(i + 1) % points.Length]))) / 2f,
            min = points.Aggregate(Vector2.Min),
            max = points.Aggregate(Vector2.Max)
        };

        private bool Flat => _points != null ? _area <= Eps : _radius <= Eps;

        public static Shape2D Circle(Vector2 center, float radius) => new Shape2D
        {
            _center = center,
            _radius = radius,
            min = center - Vector2.one * radius,
            max = center + Vector2.one * radius
        };

        private static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        public bool Contains(Vector2 p)
        {
            if (p.x < min.x - Eps || p.y < min.y - Eps || p.x > max.x + Eps || p.y > max.y + Eps)
                return false;
            if (_points == null)
                return (p - _center).sqrMagnitude <= _radius * _radius + Eps;
            int sign = 0;
            for (int i = 0; i < _points.Length; i++)
            {
                float c = Cross(_points[(i + 1) % _points.Length] - _points[i], p - _points[i]);
                int s = c > Eps ? 1 : c < -Eps ? -1 : 0;
                if (s != 0 && sign != 0 && s != sign)
                    return false;
                if (s != 0)
                    sign = s;
            }
            return true;
        }

        /// <summary>True when the shapes share some area (shapes that only touch do not overlap).</summary>
        public bool Overlaps(Shape2D o)
        {
            if (Flat || o.Flat || max.x <= o.min.x + Eps || o.max.x <= min.x + Eps || max.y <= o.min.y + Eps || o.max.y <= min.y + Eps)
                return false;
            if (_points == null && o._points == null)
                return (_center - o._center).magnitude < _radius + o._radius - Eps;
            if (_points == null)
                return o.Overlaps(this);
            if (o._points == null)
            {
                if (Contains(o._center))
                    return true;
                for (int i = 0; i < _points.Length; i++)
                {
                    Vector2 a = _points[i], d = _points[(i + 1) % _points.Length] - a;
                    float t = d.sqrMagnitude > 0 ? Mathf.Clamp01(Vector2.Dot(o._center - a, d) / d.sqrMagnitude) : 0f;
                    if ((a + d * t - o._center).magnitude < o._radius - Eps)
                        return true;
                }
                return false;
            }
            return !Separated(this, o) && !Separated(o, this);
        }

        private static bool Separated(Shape2D a, Shape2D b)
        {
            for (int i = 0; i < a._points.Length; i++)
            {
                var axis = Vector2.Perpendicular(a._points[(i + 1) % a._points.Length] - a._points[i]).normalized;
                if (axis == Vector2.zero)
                    continue;
                float aMin = a._points.Min(p => Vector2.Dot(p, axis)), aMax = a._points.Max(p => Vector2.Dot(p, axis));
                float bMin = b._points.Min(p => Vector2.Dot(p, axis)), bMax = b._points.Max(p => Vector2.Dot(p, axis));
                if (aMax <= bMin + Eps || bMax <= aMin + Eps)
                    return true;
            }
            return false;
        }
    }

    public static class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        /// <summary>Whether queries also return trigger colliders.</summary>
        public static bool queriesHitTriggers { get; set; } = true;

        private static readonly List<Collider2D> Colliders = new List<Collider2D>();
        private static List<(Collider2D a, Collider2D b)> _contacts = new List<(Collider2D, Collider2D)>();
        private static bool _hooked;

        internal static void Register(Collider2D c)
        {
            Colliders.Add(c);
            if (_hooked)
                return;
            _hooked = true;
            Host.EarlyFrame += Step;
        }

        // ---- queries ----

        private static Collider2D[] Query(Func<Shape2D, bool> test, int layerMask)
        {
            Colliders.RemoveAll(c => c.destroyed);
            return Colliders.Where(c => c.Live && (queriesHitTriggers || !c.isTrigger) && ((1 << c.gameObject.layer) & layerMask) != 0 && test(c.Shape())).ToArray();
        }

        private static Shape2D Box(Vector2 point, Vector2 size, float angle)
        {
            var r = Quaternion.Euler(0, 0, angle);
            Vector2 h = size / 2f;
            return Shape2D.Polygon(new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }
                .Select(p => point + (Vector2)(r * p)).ToArray());
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) => Query(s => s.Contains(point), layerMask);
        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers) => OverlapPointAll(point, layerMask).FirstOrDefault();

        /// <summary>Colliders that share area with the circle, or contain its centre when the radius is zero.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers)
        {
            var circle = Shape2D.Circle(point, radius);
            return Query(s => radius > 0f ? s.Overlaps(circle) : s.Contains(point), layerMask);
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers) => OverlapCircleAll(point, radius, layerMask).FirstOrDefault();

        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers)
        {
            var box = Box(point, size, angle);
            return Query(s => s.Overlaps(box), layerMask);
        }

        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers) => OverlapBoxAll(point, size, angle, layerMask).FirstOrDefault();

        // ---- trigger messages ----

        private static void Step()
        {
            Colliders.RemoveAll(c => c.destroyed);
            var live = Colliders.Where(c => c.Live).Select(c => (c, s: c.Shape())).ToArray();
            var now = new List<(Collider2D a, Collider2D b)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                    if ((live[i].c.isTrigger || live[j].c.isTrigger) && live[i].c.gameObject != live[j].c.gameObject && live[i].s.Overlaps(live[j].s))
                        now.Add((live[i].c, live[j].c));
            var before = _contacts;
            foreach (var p in before.Where(p => !now.Any(n => Same(n, p))).ToArray())
                SendBoth(p, "OnTriggerExit2D");
            _contacts = new List<(Collider2D, Collider2D)>();
            foreach (var p in now)
            {
                bool stay = before.Any(b => Same(b, p));
                if (!stay && (!p.a.Live || !p.b.Live))
                    continue; // switched off by an earlier message of this step: never entered
                _contacts.Add(p);
                if (p.a.Live && p.b.Live)
                    SendBoth(p, stay ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }
        }

        private static bool Same((Collider2D a, Collider2D b) x, (Collider2D a, Collider2D b) y) =>
            ReferenceEquals(x.a, y.a) && ReferenceEquals(x.b, y.b);

        private static void SendBoth((Collider2D a, Collider2D b) p, string message)
        {
            Send(p.a, p.b, message);
            Send(p.b, p.a, message);
        }

        /// <summary>Unity sends trigger messages to disabled scripts too, but not to inactive or destroyed objects.</summary>
        private static void Send(Collider2D to, Collider2D other, string message)
        {
            var go = to.gameObject;
            if (go == null || go.destroyed)
                return;
            foreach (var mb in go.GetComponents<MonoBehaviour>())
                if (!mb.destroyed && go.activeInHierarchy)
                    Host.Send(mb, message, other);
        }
    }

    public struct Bounds
    {
        private Vector3 _center;
        private Vector3 _extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            _center = center;
            _extents = size / 2f;
        }

        public Vector3 center { get => _center; set => _center = value; }
        public Vector3 size { get => _extents * 2f; set => _extents = value / 2f; }
        public Vector3 extents { get => _extents; set => _extents = value; }
        public Vector3 min => _center - _extents;
        public Vector3 max => _center + _extents;

        public void SetMinMax(Vector3 min, Vector3 max)
        {
            _extents = (max - min) / 2f;
            _center = min + _extents;
        }

        public bool Contains(Vector3 p) =>
            p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;

        public bool Intersects(Bounds b) =>
            min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;

        public override string ToString() => $"Center: {_center}, Extents: {_extents}";
    }
}
