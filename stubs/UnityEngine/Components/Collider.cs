// Stand-in for UnityEngine's Collider (headless: no physics, only the world bounds used for picking; see README).
namespace UnityEngine
{
    public class Collider : Component
    {
        bool m_Enabled = true;
        bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        // World AABB; empty, as Unity, when the collider is disabled or its object inactive.
        public Bounds bounds
        {
            get {
                if (!m_Enabled || !gameObject.activeInHierarchy)
                    return new Bounds(Vector3.zero, Vector3.zero);
                Bounds? local = LocalBounds();
                return local.HasValue ? WorldBounds.Of(transform, local.Value) : new Bounds(transform.position, Vector3.zero);
            }
        }

        internal virtual Bounds? LocalBounds() { return null; }

        // What Unity fits a new box collider to: the object's mesh or sprite, in local space.
        internal Bounds? RendererLocalBounds()
        {
            Renderer r = GetComponent<Renderer>();
            return r != null ? r.LocalBounds() : null;
        }
    }
}
