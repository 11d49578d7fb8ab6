// Stand-in for UnityEngine's Collider2D (headless: no physics, only the bounds used for picking; see README).
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        internal Vector2 m_Offset;
        bool m_IsTrigger;

        public Vector2 offset { get { Fit(); return m_Offset; } set { Fit(); m_Offset = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        // World AABB of the shape on the object's plane; empty when disabled or inactive.
        public Bounds bounds
        {
            get {
                if (!enabled || !gameObject.activeInHierarchy)
                    return new Bounds(Vector3.zero, Vector3.zero);
                return WorldBounds.Of(transform, new Bounds(offset, LocalSize()));
            }
        }

        internal virtual void Fit() { }
        internal virtual Vector2 LocalSize() { return Vector2.zero; }
    }
}
