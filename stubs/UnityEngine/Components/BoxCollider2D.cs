// Stand-in for UnityEngine's BoxCollider2D (headless: a local rectangle; see README).
namespace UnityEngine
{
    public class BoxCollider2D : Collider2D
    {
        Vector2 m_Size = Vector2.one;
        bool m_Fitted;

        // As Unity sizes a box added to a sprite, the box first fits the sprite.
        internal override void Fit()
        {
            if (m_Fitted)
                return;
            m_Fitted = true;
            SpriteRenderer r = GetComponent<SpriteRenderer>();
            if (r != null && r.sprite != null) {
                Bounds b = r.sprite.bounds;
                m_Size = b.size;
                m_Offset = b.center;
            }
        }

        public Vector2 size { get { Fit(); return m_Size; } set { Fit(); m_Size = value; } }

        internal override Vector2 LocalSize() { return size; }
    }
}
