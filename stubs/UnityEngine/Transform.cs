// Stand-in for UnityEngine.Transform and RectTransform: the hierarchy (parent, children in sibling order, Find)
// and plain positions: world position = parent world position + localPosition scaled by the parent's
// lossyScale (rotation turns the object, not its children's offsets); TransformPoint/InverseTransformPoint
// follow the same rule. A RectTransform's anchoredPosition is its localPosition's x,y.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Children are enumerated from a copy of the child list taken when the loop starts, so
    /// reparenting or destroying children inside a foreach does not change which children the loop
    /// visits, unlike Unity, whose enumerator reads the live childCount and GetChild on each step.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform _parent;
        internal List<Transform> _kids = new List<Transform>();
        Vector3 _lp, _ls = Vector3.one;
        Quaternion _lr = Quaternion.identity;
        Vector3? _euler;   // the Euler angles last set, returned unchanged as Unity does

        public Vector3 localPosition { get => _lp; set => _lp = value; }
        public Vector3 localScale { get => _ls; set => _ls = value; }
        public Quaternion localRotation { get => _lr; set { _lr = value; _euler = null; } }
        public Vector3 localEulerAngles { get => _euler ?? _lr.eulerAngles; set { _lr = Quaternion.Euler(value); _euler = value; } }

        public Vector3 position
        {
            get => _parent == null ? _lp : _parent.TransformPoint(_lp);
            set => _lp = _parent == null ? value : _parent.InverseTransformPoint(value);
        }
        public Vector3 lossyScale => _parent == null ? _ls : Vector3.Scale(_parent.lossyScale, _ls);
        public Quaternion rotation
        {
            get => _parent == null ? _lr : _parent.rotation * _lr;
            set => localRotation = _parent == null ? value : Inverse(_parent.rotation) * value;
        }
        public Vector3 eulerAngles
        {
            get => _parent == null ? localEulerAngles : rotation.eulerAngles;
            set { if (_parent == null) localEulerAngles = value; else rotation = Quaternion.Euler(value); }
        }
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * new Vector3(1, 0, 0);
        public Vector3 forward => rotation * Vector3.forward;

        public Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = p - position, s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        /// <summary>Turns by angle degrees about axis in local space.</summary>
        public void Rotate(Vector3 axis, float angle)
        {
            float m = (float)Math.Sqrt(axis.x * axis.x + axis.y * axis.y + axis.z * axis.z);
            if (m == 0) return;
            double h = angle * Math.PI / 360;
            float s = (float)Math.Sin(h) / m;
            localRotation = _lr * new Quaternion(axis.x * s, axis.y * s, axis.z * s, (float)Math.Cos(h));
        }
        public void Rotate(Vector3 eulers) => localRotation = _lr * Quaternion.Euler(eulers);
        static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public Transform parent { get => _parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t._parent != null) t = t._parent; return t; } }
        public int childCount => _kids.Count;
        public Transform GetChild(int index) => _kids[index];
        public bool IsChildOf(Transform p) { for (var t = this; t != null; t = t._parent) if (ReferenceEquals(t, p)) return true; return false; }
        /// <summary>The child at a path ("a/b"), including inactive ones; made when none exists (SceneData rule 3).</summary>
        public Transform Find(string n) => SceneData.FindChild(this, n);
        public IEnumerator GetEnumerator() => _kids.ToArray().GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, _parent) || (p != null && p.IsChildOf(this))) return;
            SetParentRaw(p, worldPositionStays);
            Host.Refresh(_go);
        }
        internal void SetParentRaw(Transform p, bool worldPositionStays)
        {
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            _parent?._kids.Remove(this);
            _parent = p;
            p?._kids.Add(this);
            if (!worldPositionStays) return;
            position = wp;
            // A transform moved to the root keeps its old local rotation as its world rotation, so
            // any rotation it inherited from the old parent is lost, unlike Unity, which keeps the
            // world rotation when worldPositionStays is true.
            if (_parent != null) rotation = wr;
            Vector3 ps = p == null ? Vector3.one : p.lossyScale;
            _ls = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
        }

        List<Transform> Siblings => _parent?._kids;
        public int GetSiblingIndex() => _parent == null ? Host.RootIndex(_go) : _parent._kids.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            if (_parent == null) { Host.SetRootIndex(_go, index); return; }
            var s = Siblings;
            s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f), anchorMax = new Vector2(0.5f, 0.5f), pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector3 anchoredPosition3D { get => localPosition; set => localPosition = value; }

        /// <summary>Size: sizeDelta plus the share of the parent's rect that the anchors span.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta;
                if (_parent is RectTransform p && (anchorMin.x != anchorMax.x || anchorMin.y != anchorMax.y))
                {
                    var pr = p.rect;
                    size = new Vector2(size.x + pr.width * (anchorMax.x - anchorMin.x), size.y + pr.height * (anchorMax.y - anchorMin.y));
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
