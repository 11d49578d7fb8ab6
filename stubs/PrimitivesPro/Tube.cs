// Stand-in for PrimitivesPro's Tube primitive (headless: GenerateGeometry builds a flat ring mesh; see README).
using UnityEngine;
using PrimitivesPro.Primitives;

namespace PrimitivesPro.GameObjects
{
    public class Tube : MonoBehaviour
    {
        public float radius0 = 0.5f;
        public float radius1 = 1f;
        public float height = 0.1f;
        public int sides = 32;
        public NormalsType normalsType;
        public PivotPosition pivotPosition;

        // A ring between radius0 and radius1 in the xy plane, sides segments, into this object's MeshFilter.
        public void GenerateGeometry()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null)
                filter = gameObject.AddComponent<MeshFilter>();
            int n = Mathf.Max(sides, 3);
            var vertices = new Vector3[n * 2];
            var triangles = new int[n * 6];
            for (int i = 0; i < n; i++) {
                float a = 2f * Mathf.PI * i / n;
                Vector3 dir = new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f);
                vertices[i * 2] = dir * radius0;
                vertices[i * 2 + 1] = dir * radius1;
                int j = (i + 1) % n;
                int[] quad = { i * 2, j * 2, i * 2 + 1, j * 2, j * 2 + 1, i * 2 + 1 };
                quad.CopyTo(triangles, i * 6);
            }
            Mesh mesh = new Mesh();
            mesh.name = "Tube";
            mesh.vertices = vertices;
            mesh.triangles = triangles;
            mesh.RecalculateBounds();
            filter.sharedMesh = mesh;
        }
    }
}
