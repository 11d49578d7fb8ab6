// Stand-in for UnityEngine's MeshCollider (headless: bounds from the mesh; see README).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        Mesh m_Mesh;
        bool m_MeshSet;
        bool m_Convex;

        // As Unity, a collider never given a mesh takes the MeshFilter's.
        public Mesh sharedMesh
        {
            get {
                if (!m_MeshSet) {
                    m_MeshSet = true;
                    MeshFilter f = GetComponent<MeshFilter>();
                    m_Mesh = f != null ? f.sharedMesh : null;
                }
                return m_Mesh;
            }
            set {
                m_MeshSet = true;
                m_Mesh = value;
            }
        }

        public bool convex { get { return m_Convex; } set { m_Convex = value; } }

        internal override Bounds? LocalBounds()
        {
            Mesh m = sharedMesh;
            return m != null ? m.bounds : (Bounds?)null;
        }
    }
}
