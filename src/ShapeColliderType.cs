// Which collider a shape gets: none, its mesh's box, or its mesh.
public enum ShapeColliderType
{
    None,
    BoxCollider,
    MeshCollider
}
