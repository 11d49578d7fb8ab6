// A corner of a shape outline: position, edge kind, place in the outline and cut mark.
using UnityEngine;

namespace miraTo
{
    /// <summary>
    /// A value type: Rotate and the operators change a copy and return it, so the caller's point
    /// stays as it was.
    /// </summary>
    public struct ShapePoint
    {
        public float x;
        public float y;
        public ShapePointType type;
        /// <summary>
        /// Math.SegmentsIntersection copies this into the crossing's index when this point starts
        /// the crossed edge.
        /// </summary>
        public int index;
        public int cut;

        public ShapePoint(float x, float y, ShapePointType type, int index, int cut = 0)
        {
            this.x = x;
            this.y = y;
            this.type = type;
            this.index = index;
            this.cut = cut;
        }

        public Vector2 ToVector2()
        {
            return new Vector2(x, y);
        }

        /// <summary>
        /// Turns the point counter-clockwise about the origin and keeps type, index and cut; for
        /// example, (1, 0) turned by 90 gives about (0, 1).
        /// </summary>
        public static ShapePoint Rotate(ShapePoint p, float degrees)
        {
            float a = degrees * Mathf.Deg2Rad;
            float cos = Mathf.Cos(a);
            float sin = Mathf.Sin(a);
            ShapePoint r = p;
            r.x = p.x * cos - p.y * sin;
            r.y = p.x * sin + p.y * cos;
            return r;
        }

        /// <summary>
        /// Squared, so comparing distances needs no square root.
        /// </summary>
        public static float DistanceSquared(ShapePoint a, ShapePoint b)
        {
            float dx = b.x - a.x;
            float dy = b.y - a.y;
            return dx * dx + dy * dy;
        }

        public static ShapePoint operator +(ShapePoint p, Vector2 v)
        {
            p.x += v.x;
            p.y += v.y;
            return p;
        }

        public static ShapePoint operator -(ShapePoint p, Vector2 v)
        {
            p.x -= v.x;
            p.y -= v.y;
            return p;
        }
    }
}
