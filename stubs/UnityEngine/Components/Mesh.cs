// Stand-in for UnityEngine's Mesh (headless: vertex data and bounds, nothing uploaded; see README).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps vertex data, submesh indices and bounds in arrays that are copied in and out, and
    /// nothing is uploaded to the GPU.
    /// </summary>
    public class Mesh : Object
    {
        // Arrays are replaced, never changed in place, and getters hand out copies, as Unity does.
        static readonly int[] NoIndices = new int[0];
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector4[] m_Tangents = new Vector4[0];
        Vector2[] m_UV = new Vector2[0];
        Vector2[] m_UV2 = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[][] m_SubMeshes = { NoIndices };
        Bounds m_Bounds;
        internal Object instanceOwner;   // the MeshFilter whose own instance this is (see MeshFilter.mesh)

        public Mesh() { }

        static T[] Copy<T>(T[] a) { return a == null ? new T[0] : (T[])a.Clone(); }

        public Vector3[] vertices
        {
            get { return Copy(m_Vertices); }
            set { m_Vertices = Copy(value); RecalculateBounds(); }
        }

        /// <summary>
        /// Lengths are not checked against the vertex count, unlike Unity, which logs an error for
        /// an array of another size.
        /// </summary>
        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
        public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
        public Vector2[] uv { get { return Copy(m_UV); } set { m_UV = Copy(value); } }
        public Vector2[] uv2 { get { return Copy(m_UV2); } set { m_UV2 = Copy(value); } }
        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }

        public Color32[] colors32
        {
            get {
                var c = new Color32[m_Colors.Length];
                for (int i = 0; i < c.Length; i++)
                    c[i] = m_Colors[i];
                return c;
            }
            set {
                var c = new Color[value == null ? 0 : value.Length];
                for (int i = 0; i < c.Length; i++)
                    c[i] = value[i];
                m_Colors = c;
            }
        }

        // All submeshes' indices one after another; setting them makes a single submesh.
        public int[] triangles
        {
            get {
                var all = new List<int>();
                foreach (int[] s in m_SubMeshes)
                    all.AddRange(s);
                return all.ToArray();
            }
            // Indices are not checked against the vertex count, unlike Unity, which logs an error
            // for indices that point past the vertices.
            set {
                m_SubMeshes = new[] { Copy(value) };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return m_SubMeshes.Length; }
            set {
                var s = new int[Mathf.Max(value, 0)][];
                for (int i = 0; i < s.Length; i++)
                    s[i] = i < m_SubMeshes.Length ? m_SubMeshes[i] : NoIndices;
                m_SubMeshes = s;
            }
        }

        public int[] GetTriangles(int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Length) {
                Debug.LogError("Mesh.GetTriangles: submesh index out of range");
                return new int[0];
            }
            return Copy(m_SubMeshes[submesh]);
        }

        public void SetTriangles(int[] triangles, int submesh)
        {
            if (submesh < 0 || submesh >= m_SubMeshes.Length) {
                Debug.LogError("Mesh.SetTriangles: submesh index out of range");
                return;
            }
            var s = (int[][])m_SubMeshes.Clone();
            s[submesh] = Copy(triangles);
            m_SubMeshes = s;
            RecalculateBounds();
        }

        public void SetTriangles(List<int> triangles, int submesh) { SetTriangles(triangles.ToArray(), submesh); }
        public void SetVertices(List<Vector3> inVertices) { vertices = inVertices.ToArray(); }
        /// <summary>
        /// Channels other than 0 and 1 are ignored, unlike Unity, which also fills UV channels
        /// above 1.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs) { if (channel == 0) uv = uvs.ToArray(); else if (channel == 1) uv2 = uvs.ToArray(); }

        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) {
                m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            var b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++)
                b.Encapsulate(m_Vertices[i]);
            m_Bounds = b;
        }

        // Each vertex gets the normalized sum of the normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var n = new Vector3[m_Vertices.Length];
            foreach (int[] s in m_SubMeshes)
                for (int i = 0; i + 2 < s.Length; i += 3) {
                    if (s[i] >= n.Length || s[i + 1] >= n.Length || s[i + 2] >= n.Length)
                        continue;
                    Vector3 a = m_Vertices[s[i]], b = m_Vertices[s[i + 1]], c = m_Vertices[s[i + 2]];
                    Vector3 f = Vector3.Cross(b - a, c - a);
                    n[s[i]] += f;
                    n[s[i + 1]] += f;
                    n[s[i + 2]] += f;
                }
            for (int i = 0; i < n.Length; i++)
                n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void Clear() { Clear(true); }

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_UV = new Vector2[0];
            m_UV2 = new Vector2[0];
            m_Colors = new Color[0];
            m_SubMeshes = new[] { NoIndices };
            m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        public void MarkDynamic() { }

        // A copy for MeshFilter.mesh: shares the arrays, which are never changed in place.
        internal Mesh CloneInstance()
        {
            return new Mesh {
                name = name + " Instance", m_Vertices = m_Vertices, m_Normals = m_Normals, m_Tangents = m_Tangents,
                m_UV = m_UV, m_UV2 = m_UV2, m_Colors = m_Colors, m_SubMeshes = m_SubMeshes, m_Bounds = m_Bounds
            };
        }
    }
}
