/*
 * Offers normals per vertex or per face; Vertex is first, so it is the default.
 */
using UnityEngine;

namespace PrimitivesPro.Primitives
{
    public enum NormalsType
    {
        Vertex,
        Face
    }
}
