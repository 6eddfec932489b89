// Stand-in for Unity's Transform and RectTransform: the hierarchy, local and world position, rotation
// and scale, matrices; a RectTransform's rect follows its anchors, pivot, sizeDelta and the parent's rect.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only part of Unity's Transform is here: childCount, GetChild, Find, Translate, Rotate and
    /// LookAt are absent.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();
        [NonSerialized] internal Vector3 m_LocalPosition = Vector3.zero;
        [NonSerialized] internal Quaternion m_LocalRotation = Quaternion.identity;
        [NonSerialized] internal Vector3 m_LocalScale = Vector3.one;

        /// <summary>Hands this transform's place, pose and children to its replacement.</summary>
        internal void MoveTo(Transform other)
        {
            other.m_GameObject = m_GameObject;
            other.m_Parent = m_Parent;
            other.localPosition = localPosition;
            other.m_LocalRotation = m_LocalRotation;
            other.m_LocalScale = m_LocalScale;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = other;
            other.m_Children.AddRange(m_Children);
            foreach (Transform c in m_Children) c.m_Parent = other;
            m_Children.Clear();
            m_Parent = null;
            m_Destroyed = true;
        }

        public virtual Vector3 localPosition
        {
            get { return m_LocalPosition; }
            set { m_LocalPosition = value; }
        }

        public Quaternion localRotation
        {
            get { return m_LocalRotation; }
            set { m_LocalRotation = value.normalized; }
        }

        public Vector3 localScale
        {
            get { return m_LocalScale; }
            set { m_LocalScale = value; }
        }

        public Vector3 position
        {
            get { return m_Parent == null ? localPosition : m_Parent.localToWorldMatrix.MultiplyPoint3x4(localPosition); }
            set { localPosition = m_Parent == null ? value : m_Parent.worldToLocalMatrix.MultiplyPoint3x4(value); }
        }

        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }

        public Vector3 eulerAngles
        {
            get { return rotation.eulerAngles; }
            set { rotation = Quaternion.Euler(value); }
        }

        public Vector3 lossyScale
        {
            get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
        }

        public Vector3 forward { get { return rotation * Vector3.forward; } }
        public Vector3 right { get { return rotation * Vector3.right; } }
        public Vector3 up { get { return rotation * Vector3.up; } }

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                Matrix4x4 local = Matrix4x4.TRS(localPosition, m_LocalRotation, m_LocalScale);
                return m_Parent == null ? local : m_Parent.localToWorldMatrix * local;
            }
        }

        public Matrix4x4 worldToLocalMatrix { get { return localToWorldMatrix.inverse; } }

        public Vector3 TransformPoint(Vector3 position) { return localToWorldMatrix.MultiplyPoint3x4(position); }
        public Vector3 InverseTransformPoint(Vector3 position) { return worldToLocalMatrix.MultiplyPoint3x4(position); }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value, true); }
        }

        public void SetParent(Transform parent) { SetParent(parent, true); }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent) return;
            for (Transform t = parent; t != null; t = t.m_Parent)
                if (t == this) { Debug.LogError("Cannot set a transform's parent to itself or its child."); return; }
            bool wasActive = m_GameObject.activeInHierarchy;
            Vector3 pos = position;
            Quaternion rot = rotation;
            Vector3 scale = lossyScale;
            if (m_Parent != null) m_Parent.m_Children.Remove(this);
            m_Parent = parent;
            if (parent != null) parent.m_Children.Add(this);
            if (worldPositionStays)
            {
                rotation = rot;
                position = pos;
                Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool isActive = m_GameObject.activeInHierarchy;
            // Only a change of activeInHierarchy is reported here; Unity also sends
            // OnTransformParentChanged to the moved object's scripts and
            // OnTransformChildrenChanged to the parents whose children changed.
            if (wasActive != isActive) Engine.ActiveChanged(m_GameObject, isActive);
        }

        private static float Div(float a, float b) { return b == 0f ? a : a / b; }

        /// <summary>
        /// The children are copied when iteration starts, so reparenting inside a loop does not
        /// disturb it; Unity's enumerator reads the live child list by index.
        /// </summary>
        public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }
    }

    /// <summary>
    /// Unity's RectTransform also has SetInsetAndSizeFromParentEdge, GetWorldCorners and other
    /// members that this stub lacks.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        [NonSerialized] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [NonSerialized] internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [NonSerialized] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [NonSerialized] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [NonSerialized] internal Vector2 m_AnchoredPosition = Vector2.zero;

        public Vector2 anchorMin { get { return m_AnchorMin; } set { Resize(() => m_AnchorMin = value); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { Resize(() => m_AnchorMax = value); } }
        public Vector2 pivot { get { return m_Pivot; } set { m_Pivot = value; } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { Resize(() => m_SizeDelta = value); } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; } }

        private Rect ParentRect
        {
            get { return m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f); }
        }

        /// <summary>The point of the parent's rect that the anchored position is measured from.</summary>
        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
                return pr.position + Vector2.Scale(pr.size, a);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 p = AnchorReference + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_LocalPosition.z);
            }
            set
            {
                m_AnchoredPosition = (Vector2)value - AnchorReference;
                m_LocalPosition.z = value.z;
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = Vector2.Scale(ParentRect.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        public Vector2 offsetMin
        {
            get { return m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                Resize(() => m_SizeDelta -= offset);
                m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                Resize(() => m_SizeDelta += offset);
                m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
            }
        }

        public enum Axis
        {
            Horizontal = 0,
            Vertical = 1
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            Vector2 sd = m_SizeDelta;
            sd[i] = size - ParentRect.size[i] * (m_AnchorMax[i] - m_AnchorMin[i]);
            Resize(() => m_SizeDelta = sd);
        }

        /// <summary>
        /// Makes a change, then sends OnRectTransformDimensionsChange to each active object, this one
        /// or below it, whose size the change altered, as Unity does.
        /// </summary>
        private void Resize(Action change)
        {
            var sizes = new List<KeyValuePair<RectTransform, Vector2>>();
            Collect(this, sizes);
            change();
            foreach (var pair in sizes)
                if (pair.Key.rect.size != pair.Value && pair.Key.m_GameObject.activeInHierarchy)
                    foreach (Component c in pair.Key.m_GameObject.m_Components.ToArray())
                        if (c is MonoBehaviour) Engine.CallMessage(c, "OnRectTransformDimensionsChange");
        }

        private static void Collect(Transform t, List<KeyValuePair<RectTransform, Vector2>> sizes)
        {
            if (t is RectTransform rt) sizes.Add(new KeyValuePair<RectTransform, Vector2>(rt, rt.rect.size));
            foreach (Transform child in t.m_Children) Collect(child, sizes);
        }
    }
}
