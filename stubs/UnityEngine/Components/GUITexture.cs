// Stand-in for UnityEngine's GUITexture overlay (headless: holds its values; nothing is drawn; see README).
namespace UnityEngine
{
    public class GUITexture : Behaviour
    {
        Color m_Color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
        Texture m_Texture;
        Rect m_PixelInset;

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Texture texture { get { return m_Texture; } set { m_Texture = value; } }
        public Rect pixelInset { get { return m_PixelInset; } set { m_PixelInset = value; } }
    }
}
