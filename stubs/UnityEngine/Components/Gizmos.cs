// Stand-in for UnityEngine's Gizmos (headless: draws nothing; see README).
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
    }
}
