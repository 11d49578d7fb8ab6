// Where a segment crosses a shape edge: the point (x, y), the edge's start (ox, oy) and index.
namespace miraTo
{
    public struct IntersectionPoint
    {
        public float x;
        public float y;
        public float ox;
        public float oy;
        public int index;
        public ShapePointType type;

        public static readonly IntersectionPoint zero = new IntersectionPoint();
    }
}
