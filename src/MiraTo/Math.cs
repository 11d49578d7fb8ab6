// 2D geometry of shapes, segments, circles and paths (angles in degrees, rotation about z).
using UnityEngine;

namespace miraTo
{
    public static class Math
    {
        // Absolute shoelace area.
        public static float ShapeArea(ShapePoint[] points)
        {
            int n = points.Length;
            float sum = 0;
            for (int i = 0; i < n; i++)
            {
                ShapePoint a = points[i];
                ShapePoint b = points[(i + 1) % n];
                sum += a.x * b.y - b.x * a.y;
            }
            return Mathf.Abs(sum) * 0.5f;
        }

        // Even-odd rule.
        public static bool PointInPolygon(Vector2 point, ShapePoint[] points)
        {
            bool inside = false;
            int n = points.Length;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                ShapePoint a = points[i];
                ShapePoint b = points[j];
                if ((a.y > point.y) != (b.y > point.y) &&
                    point.x < (b.x - a.x) * (point.y - a.y) / (b.y - a.y) + a.x)
                    inside = !inside;
            }
            return inside;
        }

        // Area centroid; the mean of the corners when the area is about zero.
        public static Vector2 GetShapeCenter(ShapePoint[] points)
        {
            int n = points.Length;
            if (n == 0)
                return Vector2.zero;

            float area2 = 0, cx = 0, cy = 0, mx = 0, my = 0;
            for (int i = 0; i < n; i++)
            {
                ShapePoint a = points[i];
                ShapePoint b = points[(i + 1) % n];
                float c = a.x * b.y - b.x * a.y;
                area2 += c;
                cx += (a.x + b.x) * c;
                cy += (a.y + b.y) * c;
                mx += a.x;
                my += a.y;
            }

            if (Mathf.Abs(area2) < 1e-6f)
                return new Vector2(mx / n, my / n);

            return new Vector2(cx / (3f * area2), cy / (3f * area2));
        }

        // Segment p1-p2 against the edge a-b. The edge counts from a up to but without b, so a
        // cut through a corner is found once (on the edge that starts there). The result carries
        // the crossing point, the edge start (ox, oy) and a's index; the point is Iron when the
        // whole edge is Iron. tolerance is the margin of the quick bounding-box rejection.
        public static bool SegmentsIntersection(Vector2 p1, Vector2 p2, ShapePoint a, ShapePoint b, out IntersectionPoint intersection, float tolerance)
        {
            intersection = IntersectionPoint.zero;

            if (Mathf.Max(p1.x, p2.x) < Mathf.Min(a.x, b.x) - tolerance || Mathf.Min(p1.x, p2.x) > Mathf.Max(a.x, b.x) + tolerance ||
                Mathf.Max(p1.y, p2.y) < Mathf.Min(a.y, b.y) - tolerance || Mathf.Min(p1.y, p2.y) > Mathf.Max(a.y, b.y) + tolerance)
                return false;

            float rx = p2.x - p1.x, ry = p2.y - p1.y;
            float sx = b.x - a.x, sy = b.y - a.y;
            float denom = rx * sy - ry * sx;
            if (Mathf.Abs(denom) <= 1e-9f)
                return false;

            float qx = a.x - p1.x, qy = a.y - p1.y;
            float t = (qx * sy - qy * sx) / denom;
            float u = (qx * ry - qy * rx) / denom;
            if (t < 0 || t > 1 || u < 0 || u >= 1)
                return false;

            if (u == 0)
            {
                intersection.x = a.x;
                intersection.y = a.y;
            }
            else
            {
                intersection.x = a.x + sx * u;
                intersection.y = a.y + sy * u;
            }
            intersection.ox = a.x;
            intersection.oy = a.y;
            intersection.index = a.index;
            intersection.type = (a.type == ShapePointType.Iron && b.type == ShapePointType.Iron) ? ShapePointType.Iron : ShapePointType.Normal;
            return true;
        }

        public static bool CircleCollidesSegment(Vector2 center, float radius, Vector2 a, Vector2 b)
        {
            Vector2 hit;
            return CircleCollidesSegment(center, radius, a, b, out hit);
        }

        // hit is the segment's point nearest to the centre.
        public static bool CircleCollidesSegment(Vector2 center, float radius, Vector2 a, Vector2 b, out Vector2 hit)
        {
            float u;
            hit = ClosestPointOnSegment(center, a, b, out u);
            return DistanceSquared(center, hit) <= radius * radius;
        }

        // v becomes the deepest overlap of the circle with the outline's edges: it points from the
        // centre to the wall and is as long as the overlap, so centre - v touches the wall.
        // t is the place of the nearest point on that edge (0..1).
        public static bool CircleSegmentIntersectionVector(ShapePoint[] points, bool closed, Vector2 center, float radius, ref float t, ref Vector2 v)
        {
            v = Vector2.zero;
            int n = points.Length;
            int edges = closed ? n : n - 1;
            float deepest = 0;

            for (int i = 0; i < edges; i++)
            {
                Vector2 a = points[i].ToVector2();
                Vector2 b = points[(i + 1) % n].ToVector2();
                if (a.x == b.x && a.y == b.y)
                    continue;

                float u;
                Vector2 q = ClosestPointOnSegment(center, a, b, out u);
                float dx = q.x - center.x, dy = q.y - center.y;
                float dist = Mathf.Sqrt(dx * dx + dy * dy);
                float depth = radius - dist;
                if (depth <= deepest)
                    continue;

                Vector2 dir;
                if (dist > 1e-6f)
                    dir = new Vector2(dx / dist, dy / dist);
                else
                {
                    Vector2 perp = GetVectorPerpendicular(b - a);
                    dir = perp / perp.magnitude;
                }

                deepest = depth;
                v = dir * depth;
                t = u;
            }

            return deepest > 0;
        }

        static Vector2 ClosestPointOnSegment(Vector2 p, Vector2 a, Vector2 b, out float u)
        {
            float sx = b.x - a.x, sy = b.y - a.y;
            float len2 = sx * sx + sy * sy;
            u = len2 > 0 ? Mathf.Clamp01(((p.x - a.x) * sx + (p.y - a.y) * sy) / len2) : 0;
            return new Vector2(a.x + sx * u, a.y + sy * u);
        }

        public static float DistanceSquared(Vector2 a, Vector2 b)
        {
            float dx = b.x - a.x;
            float dy = b.y - a.y;
            return dx * dx + dy * dy;
        }

        // Counter-clockwise about z; z is kept.
        public static Vector3 RotateVector(Vector3 v, float degrees)
        {
            float a = degrees * Mathf.Deg2Rad;
            float cos = Mathf.Cos(a);
            float sin = Mathf.Sin(a);
            return new Vector3(v.x * cos - v.y * sin, v.x * sin + v.y * cos, v.z);
        }

        // Mirrors v across the line along axis.
        public static Vector2 ReflectVector(Vector2 v, Vector2 axis)
        {
            float len2 = axis.x * axis.x + axis.y * axis.y;
            if (len2 <= 0)
                return v;

            float k = 2 * (v.x * axis.x + v.y * axis.y) / len2;
            return new Vector2(axis.x * k - v.x, axis.y * k - v.y);
        }

        public static Vector2 GetVectorPerpendicular(Vector2 v)
        {
            return new Vector2(-v.y, v.x);
        }

        // Angle from direction (x1, y1) to direction (x2, y2), in (-180, 180].
        public static float Angle2D(float x1, float y1, float x2, float y2)
        {
            float angle = (Mathf.Atan2(y2, x2) - Mathf.Atan2(y1, x1)) * Mathf.Rad2Deg;
            while (angle > 180f)
                angle -= 360f;
            while (angle <= -180f)
                angle += 360f;
            return angle;
        }

        // Signed angle at corner b from the line b-a to the line b-c; a convex corner of a
        // clockwise outline is positive.
        public static float AngleBetweenTwoLines(Vector2 a, Vector2 b, Vector2 c)
        {
            return Angle2D(a.x - b.x, a.y - b.y, c.x - b.x, c.y - b.y);
        }

        public static float LineLength(Vector3[] path)
        {
            float length = 0;
            for (int i = 1; i < path.Length; i++)
                length += (path[i] - path[i - 1]).magnitude;
            return length;
        }

        // The point at percent (0..1) of the polyline's length.
        public static Vector3 PointOnLine(Vector3[] path, float totalLength, float percent)
        {
            int n = path.Length;
            if (n == 0)
                return Vector3.zero;

            float target = Mathf.Clamp01(percent) * totalLength;
            for (int i = 1; i < n; i++)
            {
                float segment = (path[i] - path[i - 1]).magnitude;
                if (segment > 0 && target <= segment)
                    return Vector3.Lerp(path[i - 1], path[i], target / segment);
                target -= segment;
            }
            return path[n - 1];
        }

        // Moves along iTween's spline through path from percent by deltaDist of arc length
        // (negative goes back), measured over segments equal steps of percent. Returns the new
        // percent, clamped to 0..1; actualDelta is the signed arc length really moved.
        public static float SplinePercentWithConstantSpeed(Vector3[] path, float percent, float deltaDist, int segments, out float actualDelta)
        {
            actualDelta = 0;
            if (deltaDist == 0 || segments <= 0)
                return percent;

            float dir = deltaDist > 0 ? 1f : -1f;
            float remaining = Mathf.Abs(deltaDist);
            float step = 1f / segments;
            float moved = 0;
            float p = Mathf.Clamp01(percent);
            Vector3 prev = iTween.PointOnPath(path, p);

            while (remaining > 0)
            {
                float next = Mathf.Clamp01(p + dir * step);
                if (next == p)
                    break;

                Vector3 point = iTween.PointOnPath(path, next);
                float length = (point - prev).magnitude;
                if (length >= remaining)
                {
                    p += (next - p) * (remaining / length);
                    moved += remaining;
                    break;
                }

                moved += length;
                remaining -= length;
                p = next;
                prev = point;
            }

            actualDelta = dir * moved;
            return p;
        }
    }
}
