// Stand-in for UnityEngine's Graphics (headless: draws nothing; see README).
namespace UnityEngine
{
    public static class Graphics
    {
        public static void DrawTexture(Rect screenRect, Texture texture) { }
    }
}
