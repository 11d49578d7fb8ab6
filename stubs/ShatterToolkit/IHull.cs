// Stand-in for the shatter toolkit's hull interface: one piece of a split mesh.
using UnityEngine;

public interface IHull
{
    Mesh GetMesh();
}
