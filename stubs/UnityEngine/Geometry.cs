// Stand-in for Unity's AnimationCurve (Hermite evaluation between keys, as Unity's), Plane,
// GeometryUtility (frustum planes: left, right, bottom, top, near, far, normals inward) and the
// renderers, whose bounds are their local box carried into world space. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;

        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] private List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys.AddRange(keys.OrderBy(k => k.time));
        }

        public Keyframe[] keys
        {
            get { return m_Keys.ToArray(); }
            set { m_Keys = value.OrderBy(k => k.time).ToList(); }
        }

        public int length { get { return m_Keys.Count; } }

        /// <summary>Adds a key with smooth tangents, as Unity's editor does, and returns its index.</summary>
        public int AddKey(float time, float value)
        {
            // A key at a time the curve already has is inserted after the existing one in this
            // stub, while Unity's AddKey refuses it and returns -1.
            int index = m_Keys.FindIndex(k => k.time > time);
            if (index < 0) index = m_Keys.Count;
            m_Keys.Insert(index, new Keyframe(time, value));
            for (int i = Math.Max(0, index - 1); i <= Math.Min(m_Keys.Count - 1, index + 1); i++) Smooth(i);
            return index;
        }

        private void Smooth(int i)
        {
            Keyframe k = m_Keys[i];
            Keyframe prev = m_Keys[Math.Max(0, i - 1)], next = m_Keys[Math.Min(m_Keys.Count - 1, i + 1)];
            float dt = next.time - prev.time;
            float slope = dt > 0f ? (next.value - prev.value) / dt : 0f;
            k.inTangent = k.outTangent = slope;
            m_Keys[i] = k;
        }

        /// <summary>The curve at a time: cubic Hermite between the keys around it, clamped at the ends.</summary>
        public float Evaluate(float time)
        {
            if (m_Keys.Count == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            Keyframe last = m_Keys[m_Keys.Count - 1];
            if (time >= last.time) return last.value;
            int i = m_Keys.FindIndex(k => k.time > time) - 1;
            Keyframe a = m_Keys[i], b = m_Keys[i + 1];
            float dt = b.time - a.time;
            float t = (time - a.time) / dt;
            float t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
                 + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }

    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint)
        {
            m_Normal = inNormal.normalized;
            m_Distance = -Vector3.Dot(m_Normal, inPoint);
        }

        public Plane(Vector3 inNormal, float d)
        {
            m_Normal = inNormal.normalized;
            m_Distance = d;
        }

        public Vector3 normal { get { return m_Normal; } set { m_Normal = value; } }
        public float distance { get { return m_Distance; } set { m_Distance = value; } }

        public float GetDistanceToPoint(Vector3 point) { return Vector3.Dot(m_Normal, point) + m_Distance; }
    }

    public static class GeometryUtility
    {
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            return CalculateFrustumPlanes(camera.projectionMatrix * camera.worldToCameraMatrix);
        }

        public static Plane[] CalculateFrustumPlanes(Matrix4x4 worldToProjectionMatrix)
        {
            Vector4 r0 = worldToProjectionMatrix.GetRow(0), r1 = worldToProjectionMatrix.GetRow(1);
            Vector4 r2 = worldToProjectionMatrix.GetRow(2), r3 = worldToProjectionMatrix.GetRow(3);
            return new[] { r3 + r0, r3 - r0, r3 + r1, r3 - r1, r3 + r2, r3 - r2 }.Select(p =>
            {
                var n = new Vector3(p.x, p.y, p.z);
                float length = n.magnitude;
                return new Plane(n / length, p.w / length);
            }).ToArray();
        }

        /// <summary>False when the box lies wholly behind any plane.</summary>
        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            foreach (Plane p in planes)
            {
                Vector3 n = p.normal, min = bounds.min, max = bounds.max;
                var farthest = new Vector3(n.x >= 0f ? max.x : min.x, n.y >= 0f ? max.y : min.y, n.z >= 0f ? max.z : min.z);
                if (p.GetDistanceToPoint(farthest) < 0f) return false;
            }
            return true;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        /// <summary>
        /// Every renderer's local box is this unit cube at the origin, so bounds never reflects a
        /// mesh, unlike Unity, which takes the box from what the renderer draws.
        /// </summary>
        [SerializeField] private Bounds m_LocalBounds = new Bounds(Vector3.zero, Vector3.one);

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        /// <summary>The world-space box around the local box.</summary>
        public Bounds bounds
        {
            get
            {
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 c = m_LocalBounds.center, e = m_LocalBounds.extents;
                var world = new Bounds(m.MultiplyPoint3x4(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                    world.Encapsulate(m.MultiplyPoint3x4(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
                return world;
            }
        }
    }

    /// <summary>The editor's scene-view drawing: nothing is drawn here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public class MeshRenderer : Renderer
    {
    }

    public sealed class ParticleSystem : Component
    {
    }
}
