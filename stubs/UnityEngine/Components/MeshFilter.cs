// Stand-in for UnityEngine's MeshFilter (headless; see README).
namespace UnityEngine
{
    public class MeshFilter : Component
    {
        Mesh m_Mesh;

        public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }

        // As Unity: the first read gives this filter its own copy of the shared mesh (a new mesh when none).
        public Mesh mesh
        {
            get {
                if (m_Mesh == null)
                    m_Mesh = new Mesh { instanceOwner = this };
                else if (m_Mesh.instanceOwner != this) {
                    m_Mesh = m_Mesh.CloneInstance();
                    m_Mesh.instanceOwner = this;
                }
                return m_Mesh;
            }
            set {
                m_Mesh = value;
                if (value != null)
                    value.instanceOwner = this;
            }
        }
    }
}
