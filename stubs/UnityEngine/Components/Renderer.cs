// Stand-in for UnityEngine's Renderer (headless: holds its materials and sorting; nothing is drawn; see README).
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        // Replaced, never changed in place, so a copied renderer never shares later changes.
        Material[] m_Materials = new Material[0];
        bool m_Enabled = true;
        int m_SortingLayerID;
        int m_SortingOrder;
        ShadowCastingMode m_ShadowCastingMode = ShadowCastingMode.On;
        bool m_ReceiveShadows = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Headless: nothing is culled, so a renderer is visible while enabled on an active object.
        public bool isVisible { get { return m_Enabled && gameObject.activeInHierarchy; } }

        public int sortingLayerID { get { return m_SortingLayerID; } set { m_SortingLayerID = value; } }
        public string sortingLayerName { get { return SortingLayer.IDToName(m_SortingLayerID); } set { m_SortingLayerID = SortingLayer.NameToID(value); } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public ShadowCastingMode shadowCastingMode { get { return m_ShadowCastingMode; } set { m_ShadowCastingMode = value; } }
        public bool receiveShadows { get { return m_ReceiveShadows; } set { m_ReceiveShadows = value; } }

        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set {
                Material[] m = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                m[0] = value;
                m_Materials = m;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // As Unity: reading gives this renderer its own copies of its materials, made once.
        public Material material
        {
            get {
                Own();
                return sharedMaterial;
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get {
                Own();
                return sharedMaterials;
            }
            set { sharedMaterials = value; }
        }

        void Own()
        {
            Material[] m = null;
            for (int i = 0; i < m_Materials.Length; i++) {
                Material s = m_Materials[i];
                if (s == null || s.instanceOwner == this)
                    continue;
                if (m == null)
                    m = (Material[])m_Materials.Clone();
                m[i] = new Material(s) { name = s.name + " (Instance)", instanceOwner = this };
            }
            if (m != null)
                m_Materials = m;
        }

        // The world AABB of what this renderer draws (its position alone when it draws nothing).
        public Bounds bounds
        {
            get {
                Bounds? local = LocalBounds();
                return local.HasValue ? WorldBounds.Of(transform, local.Value) : new Bounds(transform.position, Vector3.zero);
            }
        }

        internal virtual Bounds? LocalBounds() { return null; }
    }
}
