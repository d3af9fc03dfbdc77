// Stand-in for the Unity engine (UnityEngine core module): the transform tree and UI rect transforms.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform parent_;
        internal readonly List<Transform> children = new List<Transform>();
        private Vector3 _localPosition;
        private Quaternion _localRotation = Quaternion.identity;
        private Vector3 _localScale = Vector3.one;

        internal void CopyFrom(Transform other)
        {
            gameObject_ = other.gameObject;
            parent_ = other.parent_;
            children.AddRange(other.children);
            foreach (var c in children)
                c.parent_ = this;
            if (parent_ != null)
                parent_.children[parent_.children.IndexOf(other)] = this;
            _localPosition = other._localPosition;
            _localRotation = other._localRotation;
            _localScale = other._localScale;
        }

        public Transform parent
        {
            get => parent_;
            set => SetParent(value, true);
        }

        public Transform root => parent_ == null ? this : parent_.root;
        public int childCount => children.Count;
        /// <summary>
        /// Unity sets hasChanged whenever the transform changes; this stub only changes it when it
        /// is assigned.
        /// </summary>
        public bool hasChanged { get; set; }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parent_)
                return;
            var wp = position;
            var wr = rotation;
            bool was = gameObject.activeInHierarchy;
            parent_?.children.Remove(this);
            parent_ = p;
            if (p != null)
            {
                p.children.Add(this);
            }
            else
            {
                // A new root joins the active scene here; in Unity, an object taken off its parent
                // stays in the scene it was in.
                gameObject.sceneHandle = Host.ActiveSceneHandle;
            }
            // Only world position and rotation are kept; Unity also adjusts the local scale so the
            // world scale stays the same.
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
            }
            bool now = gameObject.activeInHierarchy;
            if (was != now)
                Host.OnActiveChanged(gameObject, now);
        }

        public Vector3 localPosition
        {
            get => _localPosition;
            set => _localPosition = value;
        }

        public Quaternion localRotation
        {
            get => _localRotation;
            set => _localRotation = value;
        }

        public Vector3 localScale
        {
            get => _localScale;
            set => _localScale = value;
        }

        public Vector3 lossyScale => parent_ == null ? _localScale : Vector3.Scale(parent_.lossyScale, _localScale);

        public Vector3 position
        {
            get => parent_ == null ? _localPosition : parent_.TransformPoint(_localPosition);
            set => _localPosition = parent_ == null ? value : parent_.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parent_ == null ? _localRotation : parent_.rotation * _localRotation;
            set => _localRotation = parent_ == null ? value : Quaternion.Inverse(parent_.rotation) * value;
        }

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 localEulerAngles
        {
            get => _localRotation.eulerAngles;
            set => _localRotation = Quaternion.Euler(value);
        }

        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => rotation * Vector3.Scale(lossyScale, p) + position;

        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(rotation) * (p - position);
            var s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : local.x / s.x, s.y == 0 ? 0 : local.y / s.y, s.z == 0 ? 0 : local.z / s.z);
        }

        public Vector3 TransformDirection(Vector3 d) => rotation * d;
        public Vector3 InverseTransformDirection(Vector3 d) => Quaternion.Inverse(rotation) * d;

        /// <summary>
        /// Unity's Translate moves along the transform's own axes by default; this stub adds the
        /// vector to the local position in the parent's space.
        /// </summary>
        public void Translate(Vector3 translation) => localPosition += translation;
        public void Translate(float x, float y, float z) => Translate(new Vector3(x, y, z));
        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);
        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        public void SetPositionAndRotation(Vector3 p, Quaternion r)
        {
            position = p;
            rotation = r;
        }

        public void LookAt(Transform target) => LookAt(target.position);

        public void LookAt(Vector3 worldPosition)
        {
            var d = worldPosition - position;
            if (d != Vector3.zero)
                rotation = Quaternion.LookRotation(d);
        }

        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Roots have no order here: GetSiblingIndex gives 0 and SetSiblingIndex does nothing,
        /// while Unity orders roots within their scene.
        /// </summary>
        public int GetSiblingIndex() => parent_ == null ? 0 : parent_.children.IndexOf(this);

        public void SetSiblingIndex(int index)
        {
            if (parent_ == null)
                return;
            parent_.children.Remove(this);
            parent_.children.Insert(Mathf.Clamp(index, 0, parent_.children.Count), this);
        }

        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        public void DetachChildren()
        {
            foreach (var c in children.ToArray())
                c.SetParent(null);
        }

        public bool IsChildOf(Transform p)
        {
            for (var t = this; t != null; t = t.parent_)
                if (t == p)
                    return true;
            return false;
        }

        /// <summary>Finds a child by name, or by a path of names separated by '/'.</summary>
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0)
                    continue;
                Transform next = null;
                foreach (var c in t.children)
                    if (c.name == part)
                    {
                        next = c;
                        break;
                    }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            // Here the anchored position is just the local position, and rect, the offsets and
            // SetSizeWithCurrentAnchors ignore the anchors and the parent's rect, which Unity
            // takes into account.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector3 anchoredPosition3D
        {
            get => localPosition;
            set => localPosition = value;
        }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);

        public void SetSizeWithCurrentAnchors(Axis axis, float size) =>
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);

        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin));
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }
    }
}
