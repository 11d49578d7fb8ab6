// Stand-in for UnityEngine's Screen: one fixed portrait size (headless; see README).
namespace UnityEngine
{
    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static float dpi { get { return 320f; } }
    }
}
