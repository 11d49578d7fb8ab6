// Stand-in for UnityEngine's Sprite (headless: a rect of a texture; a blank placeholder is 100x100 px at 100 px a unit, pivot centred; see README).
namespace UnityEngine
{
    public class Sprite : Object
    {
        Texture2D m_Texture;
        Rect m_Rect;
        Vector2 m_Pivot;
        float m_PixelsPerUnit;

        public Sprite() : this(null, new Rect(0f, 0f, 100f, 100f), new Vector2(0.5f, 0.5f), 100f) { }

        Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            m_Texture = texture;
            m_Rect = rect;
            m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            m_PixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        /// <summary>
        /// Nothing checks that the rect lies inside the texture, where Unity refuses to create a
        /// sprite whose rect falls outside it.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) {
                Debug.LogError("Sprite.Create: texture is null");
                return null;
            }
            return new Sprite(texture, rect, pivot, pixelsPerUnit);
        }

        public Texture2D texture
        {
            get {
                if (m_Texture == null)
                    m_Texture = new Texture2D((int)m_Rect.width, (int)m_Rect.height) { name = name };
                return m_Texture;
            }
        }

        public Rect rect { get { return m_Rect; } }

        // Local bounds: the rect in units around the pivot, flat in z.
        public Bounds bounds
        {
            get {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((m_Rect.width * 0.5f - m_Pivot.x) / m_PixelsPerUnit,
                    (m_Rect.height * 0.5f - m_Pivot.y) / m_PixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }
    }
}
