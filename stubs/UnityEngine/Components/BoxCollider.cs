// Stand-in for UnityEngine's BoxCollider (headless: a local box; see README).
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        Vector3 m_Center;
        Vector3 m_Size = Vector3.one;
        bool m_Fitted;

        // As Unity sizes a box added to an object that draws something, the box first fits the mesh or sprite.
        void Fit()
        {
            if (m_Fitted)
                return;
            m_Fitted = true;
            Bounds? b = RendererLocalBounds();
            if (b.HasValue) {
                m_Center = b.Value.center;
                m_Size = b.Value.size;
            }
        }

        public Vector3 center { get { Fit(); return m_Center; } set { Fit(); m_Center = value; } }
        public Vector3 size { get { Fit(); return m_Size; } set { Fit(); m_Size = value; } }

        internal override Bounds? LocalBounds()
        {
            Fit();
            return new Bounds(m_Center, m_Size);
        }
    }
}
