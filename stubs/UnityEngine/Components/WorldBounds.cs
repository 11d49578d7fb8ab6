// Stand-in helper for the component stand-ins: the world AABB of a local box under a transform (headless; see README).
namespace UnityEngine
{
    internal static class WorldBounds
    {
        public static Bounds Of(Transform t, Bounds local)
        {
            Vector3 min = local.min, max = local.max;
            var b = new Bounds(t.TransformPoint(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
                b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? max.x : min.x,
                    (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z)));
            return b;
        }
    }
}
