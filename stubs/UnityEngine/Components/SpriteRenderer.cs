// Stand-in for UnityEngine's SpriteRenderer (headless: bounds from the sprite; see README).
namespace UnityEngine
{
    public class SpriteRenderer : Renderer
    {
        Sprite m_Sprite;
        Color m_Color = Color.white;
        bool m_FlipX, m_FlipY;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
        public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
        public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }

        /// <summary>
        /// The sprite's local bounds, with the centre mirrored on each flipped axis; null without a
        /// sprite, so Renderer.bounds falls back to the object's position.
        /// </summary>
        internal override Bounds? LocalBounds()
        {
            if (m_Sprite == null)
                return null;
            Bounds b = m_Sprite.bounds;
            Vector3 c = b.center;
            if (m_FlipX)
                c.x = -c.x;
            if (m_FlipY)
                c.y = -c.y;
            b.center = c;
            return b;
        }
    }
}
