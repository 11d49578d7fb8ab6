// Stand-in for UnityEngine's Texture (headless: a size and no pixels; a blank placeholder is 100x100; see README).
namespace UnityEngine
{
    public class Texture : Object
    {
        protected int m_Width = 100, m_Height = 100;

        public Texture() { }

        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }
}
