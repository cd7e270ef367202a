// Stand-in of Unity's Transform and RectTransform (part of the Unity engine stand-in): hierarchy,
// local/world pose, and the RectTransform layout values the scripts set and read.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        Vector3 m_LocalPosition = new Vector3(0, 0, 0);
        Quaternion m_LocalRotation = new Quaternion(0, 0, 0, 1);
        Vector3 m_LocalScale = new Vector3(1, 1, 1);

        /// <summary>Moves hierarchy and pose over from the Transform this one replaces.</summary>
        internal void TakeOver(Transform old)
        {
            m_LocalPosition = old.m_LocalPosition; m_LocalRotation = old.m_LocalRotation; m_LocalScale = old.m_LocalScale;
            m_Parent = old.m_Parent;
            if (!(m_Parent is null)) m_Parent.m_Children[m_Parent.m_Children.IndexOf(old)] = this;
            foreach (var c in old.m_Children) { c.m_Parent = this; m_Children.Add(c); }
            old.m_Children.Clear();
            old.m_Parent = null;
        }

        // ---- hierarchy ----
        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (!(t.m_Parent is null)) t = t.m_Parent; return t; } }
        public IEnumerator GetEnumerator() => new List<Transform>(m_Children).GetEnumerator();

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_Parent)) return;
            for (var t = p; !(t is null); t = t.m_Parent)
                if (ReferenceEquals(t, this)) throw new InvalidOperationException("Cannot parent a transform under itself.");
            Vector3 pos = position; Quaternion rot = rotation;
            SetParentRaw(p);
            if (worldPositionStays) { position = pos; rotation = rot; }
            World.Sync(gameObject);
        }

        internal void SetParentRaw(Transform p)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
        }

        public Transform Find(string n)
        {
            Transform t = this;
            foreach (var part in n.Split('/'))
            {
                Transform next = null;
                foreach (var c in t.m_Children) if (c.name == part) { next = c; break; }
                if (next is null) return null;
                t = next;
            }
            return t;
        }
        public void SetSiblingIndex(int index)
        {
            // A root object keeps its place in this stub, unlike Unity, where SetSiblingIndex on a
            // root object reorders it among the scene's root objects.
            if (m_Parent is null) return;
            var list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }

        // ---- pose ----
        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }

        public Vector3 lossyScale
        {
            get
            {
                Vector3 s = m_LocalScale;
                // Multiplies the local scales axis by axis and ignores rotation, so it can differ
                // from Unity, which takes lossyScale from the world matrix: with a parent scaled
                // (2,1,1) and a child turned 90° about z, Unity gives about (1,2,1) and this gives
                // (2,1,1); position, TransformPoint and InverseTransformPoint build on this value.
                for (var t = m_Parent; !(t is null); t = t.m_Parent) s = Mul(s, t.m_LocalScale);
                return s;
            }
        }
        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : Mul(m_Parent.rotation, m_LocalRotation);
            set => m_LocalRotation = m_Parent is null ? value : Mul(Inverse(m_Parent.rotation), value);
        }
        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Vector3 TransformPoint(Vector3 p)
        {
            var r = Rotate(rotation, Mul(p, lossyScale));
            var o = position;
            return new Vector3(r.x + o.x, r.y + o.y, r.z + o.z);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var o = position; var s = lossyScale;
            var r = Rotate(Inverse(rotation), new Vector3(p.x - o.x, p.y - o.y, p.z - o.z));
            return new Vector3(Div(r.x, s.x), Div(r.y, s.y), Div(r.z, s.z));
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Vector3 Mul(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            var r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0)), Inverse(q));
            return new Vector3(r.x, r.y, r.z);
        }
    }

    /// <summary>Layout values as Unity keeps them: anchors, pivot, anchoredPosition, sizeDelta; the
    /// offsets and rect follow from them (a RectTransform without a RectTransform parent lies in the screen).</summary>
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchoredPosition = new Vector2(0, 0);
        Vector2 m_SizeDelta = new Vector2(100, 100);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        public Vector2 offsetMin
        {
            get => new Vector2(m_AnchoredPosition.x - m_SizeDelta.x * m_Pivot.x, m_AnchoredPosition.y - m_SizeDelta.y * m_Pivot.y);
            set
            {
                var o = offsetMin;
                float dx = value.x - o.x, dy = value.y - o.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x - dx, m_SizeDelta.y - dy);
                m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + dx * (1 - m_Pivot.x), m_AnchoredPosition.y + dy * (1 - m_Pivot.y));
            }
        }
        public Vector2 offsetMax
        {
            get => new Vector2(m_AnchoredPosition.x + m_SizeDelta.x * (1 - m_Pivot.x), m_AnchoredPosition.y + m_SizeDelta.y * (1 - m_Pivot.y));
            set
            {
                var o = offsetMax;
                float dx = value.x - o.x, dy = value.y - o.y;
                m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
                m_AnchoredPosition = new Vector2(m_AnchoredPosition.x + dx * m_Pivot.x, m_AnchoredPosition.y + dy * m_Pivot.y);
            }
        }

        public Rect rect
        {
            get
            {
                float pw, ph;
                if (m_Parent is RectTransform p) { var r = p.rect; pw = r.width; ph = r.height; }
                else { pw = Screen.width; ph = Screen.height; }
                float w = pw * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x;
                float h = ph * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }
    }
}
