// Stand-in for Unity's meshes and skinned renderers: a mesh holds its vertex data (positions,
// triangles, UVs, bone weights, bind poses) and combines meshes as Unity does; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct BoneWeight
    {
        public int boneIndex0 { get; set; }
        public int boneIndex1 { get; set; }
        public int boneIndex2 { get; set; }
        public int boneIndex3 { get; set; }
        public float weight0 { get; set; }
    }

    public struct CombineInstance
    {
        public Mesh mesh { get; set; }
        public Matrix4x4 transform { get; set; }
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private int[] m_Triangles = new int[0];
        private Vector2[] m_UV = new Vector2[0];
        private BoneWeight[] m_BoneWeights = new BoneWeight[0];
        private Matrix4x4[] m_Bindposes = new Matrix4x4[0];

        public int vertexCount { get { return m_Vertices.Length; } }
        public Bounds bounds { get; set; }

        // As in Unity, each array property hands out and takes copies.
        public Vector3[] vertices { get { return (Vector3[])m_Vertices.Clone(); } set { m_Vertices = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])m_Triangles.Clone(); } set { m_Triangles = (int[])value.Clone(); } }
        public Matrix4x4[] bindposes { get { return (Matrix4x4[])m_Bindposes.Clone(); } set { m_Bindposes = (Matrix4x4[])value.Clone(); } }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set
            {
                if (value.Length != 0 && value.Length != m_Vertices.Length) { Debug.LogError("Mesh.uv is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array."); return; }
                m_UV = (Vector2[])value.Clone();
            }
        }

        public BoneWeight[] boneWeights
        {
            get { return (BoneWeight[])m_BoneWeights.Clone(); }
            set
            {
                if (value.Length != 0 && value.Length != m_Vertices.Length) { Debug.LogError("Mesh.boneWeights is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array."); return; }
                m_BoneWeights = (BoneWeight[])value.Clone();
            }
        }

        /// <summary>Appends each mesh, its vertices carried by its matrix, into this one.</summary>
        public void CombineMeshes(CombineInstance[] combine)
        {
            var vertices = new List<Vector3>();
            var triangles = new List<int>();
            var uv = new List<Vector2>();
            var weights = new List<BoneWeight>();
            foreach (CombineInstance c in combine)
            {
                int offset = vertices.Count;
                vertices.AddRange(c.mesh.m_Vertices.Select(v => c.transform.MultiplyPoint3x4(v)));
                triangles.AddRange(c.mesh.m_Triangles.Select(t => t + offset));
                uv.AddRange(c.mesh.m_UV.Length == c.mesh.vertexCount ? c.mesh.m_UV : new Vector2[c.mesh.vertexCount]);
                weights.AddRange(c.mesh.m_BoneWeights.Length == c.mesh.vertexCount ? c.mesh.m_BoneWeights : new BoneWeight[c.mesh.vertexCount]);
            }
            m_Vertices = vertices.ToArray();
            m_Triangles = triangles.ToArray();
            m_UV = uv.ToArray();
            m_BoneWeights = weights.ToArray();
            RecalculateBounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { bounds = new Bounds(); return; }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            foreach (Vector3 v in m_Vertices) b.Encapsulate(v);
            bounds = b;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_SharedMesh;
        [SerializeField] private Transform[] m_Bones = new Transform[0];
        [SerializeField] private Transform m_RootBone;

        public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
        public Transform[] bones { get { return (Transform[])m_Bones.Clone(); } set { m_Bones = (Transform[])value.Clone(); } }
        public Transform rootBone { get { return m_RootBone; } set { m_RootBone = value; } }

        internal override string Describe()
        {
            return "SkinnedMesh " + (m_SharedMesh == null ? "(none)" : m_SharedMesh.vertexCount + " vertices") + ", " + m_Bones.Length + " bones";
        }
    }

    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    /// <summary>Android's Java bridge: there is no Java VM off Android, so, as in Unity, using it throws.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
            throw new UnityException("AndroidJavaObject is only available on Android: " + className);
        }

        public T Call<T>(string methodName, params object[] args) { throw new UnityException("AndroidJavaObject is only available on Android"); }
        public T GetStatic<T>(string fieldName) { throw new UnityException("AndroidJavaObject is only available on Android"); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
