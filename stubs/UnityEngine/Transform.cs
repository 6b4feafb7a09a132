// Stand-in for the Unity engine: Transform and RectTransform (simple model: no rotation in positions).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform parentField;
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        internal Vector3 localPos;
        internal Vector3 localScl = Vector3.one;
        internal Vector3 localEuler;

        public Transform parent { get { return parentField; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.parentField != null) t = t.parentField; return t; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == parentField) return;
            SetParentSilently(p, worldPositionStays);
            // Moving under an active or inactive parent changes activeInHierarchy.
            Engine.SyncTree(gameObject);
        }

        internal void SetParentSilently(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, null) == false && p.destroyed) p = null;
            Vector3 wp = position, ws = lossyScale, we = eulerAngles;
            parentField?.children.Remove(this);
            parentField = p;
            p?.children.Add(this);
            if (worldPositionStays)
            {
                position = wp;
                var ps = p != null ? p.lossyScale : Vector3.one;
                localScl = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                eulerAngles = we;
            }
        }

        static float Div(float a, float b) { return b == 0 ? a : a / b; }

        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                Transform hit = null;
                foreach (var c in t.children) if (c.name == part) { hit = c; break; }
                if (hit == null) return null;
                t = hit;
            }
            return t;
        }
        public Transform FindChild(string n) { return Find(n); }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
        public void SetSiblingIndex(int index)
        {
            if (parentField == null) return;
            var list = parentField.children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public int GetSiblingIndex() { return parentField == null ? 0 : parentField.children.IndexOf(this); }

        // ---- positions ----
        public Vector3 localPosition { get { return localPos; } set { localPos = value; } }
        public Vector3 localScale { get { return localScl; } set { localScl = value; } }
        public Vector3 lossyScale { get { return parentField == null ? localScl : Vector3.Scale(parentField.lossyScale, localScl); } }
        public Vector3 position
        {
            get { return parentField == null ? localPos : parentField.TransformPoint(localPos); }
            set { localPos = parentField == null ? value : parentField.InverseTransformPoint(value); }
        }
        /// <summary>
        /// Only scales and offsets the point, so a rotated parent moves children as if unrotated,
        /// unlike Unity, which also rotates the point.
        /// </summary>
        public Vector3 TransformPoint(Vector3 p) { return position + Vector3.Scale(lossyScale, p); }
        public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var s = lossyScale;
            var d = p - position;
            return new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
        }

        // ---- rotation (kept as Euler angles) ----
        public Vector3 localEulerAngles { get { return localEuler; } set { localEuler = Quaternion.Wrap(value); } }
        public Vector3 eulerAngles
        {
            // World angles are the parent's and the local Euler angles added and wrapped, unlike
            // Unity, which composes rotations; the two agree only for turns about one axis.
            get { return parentField == null ? localEuler : Quaternion.Wrap(parentField.eulerAngles + localEuler); }
            set { localEuler = Quaternion.Wrap(parentField == null ? value : value - parentField.eulerAngles); }
        }
        public Quaternion localRotation { get { return Quaternion.Euler(localEuler); } set { localEulerAngles = value.eulerAngles; } }
        public Quaternion rotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }
        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public void Rotate(Vector3 eulers) { localEulerAngles = localEuler + eulers; }
        /// <summary>
        /// The space is ignored, so Space.World turns about local axes, unlike Unity, where it
        /// rotates about the world axes.
        /// </summary>
        public void Rotate(Vector3 eulers, Space relativeTo) { Rotate(eulers); }
        public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }
        public void Rotate(float x, float y, float z, Space relativeTo) { Rotate(new Vector3(x, y, z)); }
        /// <summary>
        /// Treats axis times angle as Euler angles, unlike Unity, which turns by angle degrees
        /// about the axis; they match only for an axis along x, y or z.
        /// </summary>
        public void Rotate(Vector3 axis, float angle) { Rotate(axis.normalized * angle); }
        public void Rotate(Vector3 axis, float angle, Space relativeTo) { Rotate(axis.normalized * angle); }

    }

    public class RectTransform : Transform
    {
        internal Vector2 size = new Vector2(100, 100);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);

        // anchoredPosition aliases localPosition x,y.
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPos.x, localPos.y); }
            set { localPos = new Vector3(value.x, value.y, localPos.z); }
        }
        public Vector2 sizeDelta { get { return size; } set { size = value; } }
        /// <summary>
        /// Built from sizeDelta and pivot alone, unlike Unity, where stretched anchors add part of
        /// the parent's size to the rect.
        /// </summary>
        public Rect rect { get { return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y); } }
    }
}
