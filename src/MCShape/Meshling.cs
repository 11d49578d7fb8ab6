// A piece of mesh data: vertices, normals, triangles and the triangles of a second submesh.
using UnityEngine;

namespace MCShape
{
    public struct Meshling
    {
        public Vector3[] vertices;
        public Vector3[] normals;
        public int[] triangles;
        public int[] subMeshTriangles;
    }
}
