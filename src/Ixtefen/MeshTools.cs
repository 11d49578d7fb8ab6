// Mesh building helpers on top of MeshBuilder.
using UnityEngine;

namespace Ixtefen
{
    public static class MeshTools
    {
        // Two triangles (v0, v1, v2) and (v0, v2, v3); the normal faces the side from which v0..v3 run clockwise.
        public static void BuildQuad(MeshBuilder meshBuilder, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
        {
            BuildQuad(meshBuilder, v0, v1, v2, v3, new Vector2(0, 0), new Vector2(0, 1), new Vector2(1, 1), new Vector2(1, 0));
        }

        public static void BuildQuad(MeshBuilder meshBuilder, Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3,
                                     Vector2 uv0, Vector2 uv1, Vector2 uv2, Vector2 uv3)
        {
            Vector3 normal = Vector3.Cross(v1 - v0, v2 - v0).normalized;
            int baseIndex = meshBuilder.Vertices.Count;

            meshBuilder.Vertices.Add(v0);
            meshBuilder.Vertices.Add(v1);
            meshBuilder.Vertices.Add(v2);
            meshBuilder.Vertices.Add(v3);

            meshBuilder.UVs.Add(uv0);
            meshBuilder.UVs.Add(uv1);
            meshBuilder.UVs.Add(uv2);
            meshBuilder.UVs.Add(uv3);

            for (int i = 0; i < 4; i++)
                meshBuilder.Normals.Add(normal);

            meshBuilder.AddTriangle(baseIndex, baseIndex + 1, baseIndex + 2);
            meshBuilder.AddTriangle(baseIndex, baseIndex + 2, baseIndex + 3);
        }
    }
}
