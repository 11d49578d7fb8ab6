// Stand-in for UnityEngine's MeshRenderer (headless: bounds from the MeshFilter's mesh; see README).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            Mesh mesh = filter != null ? filter.sharedMesh : null;
            return mesh != null ? mesh.bounds : (Bounds?)null;
        }
    }
}
