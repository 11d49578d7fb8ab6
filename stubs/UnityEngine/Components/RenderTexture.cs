// Stand-in for UnityEngine's RenderTexture (headless: a size that nothing is drawn into; see README).
namespace UnityEngine
{
    public class RenderTexture : Texture
    {
        public static RenderTexture active;

        public int depth;

        public RenderTexture(int width, int height, int depth)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
        }

        public static RenderTexture GetTemporary(int width, int height)
        {
            return GetTemporary(width, height, 0);
        }

        /// <summary>
        /// Always builds a new texture; Unity may reuse a pooled temporary.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
        {
            RenderTexture rt = new RenderTexture(width, height, depthBuffer);
            rt.Create();
            return rt;
        }

        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null)
                temp.Release();
        }

        public bool Create() { return true; }

        public void Release() { }
    }
}
