// Stand-in for TextMeshPro's 3D text component (headless: keeps its values, measures text by a fixed metric; see README).
using System.Text.RegularExpressions;
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        // Headless metric: a character is 0.6 * fontSize / 10 wide, a line fontSize / 10 high (world units).
        const float CharWidth = 0.06f, LineHeight = 0.1f;
        static readonly Regex Tags = new Regex("<[^<>]*>");

        [SerializeField] string m_text = "";
        [SerializeField] Color m_color = Color.white;
        [SerializeField] Color32 m_faceColor = new Color32(255, 255, 255, 255);
        [SerializeField] float m_fontSize = 36f;
        [SerializeField] float m_fontSizeMin = 18f;
        [SerializeField] float m_fontSizeMax = 72f;
        [SerializeField] bool m_enableAutoSizing;
        [SerializeField] float m_characterSpacing;
        [SerializeField] float m_lineSpacing;
        [SerializeField] TMP_FontAsset m_font;
        [SerializeField] Material m_sharedMaterial;
        [SerializeField] int m_sortingLayerID;
        [SerializeField] int m_sortingOrder;
        [SerializeField] Vector2 m_sizeDelta = new Vector2(20f, 5f);
        [System.NonSerialized] RectHolder m_rect;

        public string text { get { return m_text; } set { m_text = value ?? ""; } }
        public void SetText(string value) { text = value; }
        public Color color { get { return m_color; } set { m_color = value; } }
        public Color32 faceColor { get { return m_faceColor; } set { m_faceColor = value; } }
        public float fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
        public float fontSizeMin { get { return m_fontSizeMin; } set { m_fontSizeMin = value; } }
        public float fontSizeMax { get { return m_fontSizeMax; } set { m_fontSizeMax = value; } }
        public bool enableAutoSizing { get { return m_enableAutoSizing; } set { m_enableAutoSizing = value; } }
        public float characterSpacing { get { return m_characterSpacing; } set { m_characterSpacing = value; } }
        public float lineSpacing { get { return m_lineSpacing; } set { m_lineSpacing = value; } }
        public TMP_FontAsset font { get { return m_font; } set { m_font = value; } }
        public Material fontSharedMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
        /// <summary>
        /// Gets and sets the shared material here, whereas TextMeshPro's fontMaterial gives this
        /// object its own material instance.
        /// </summary>
        public Material fontMaterial { get { return m_sharedMaterial; } set { m_sharedMaterial = value; } }
        public int sortingLayerID { get { return m_sortingLayerID; } set { m_sortingLayerID = value; } }
        public int sortingOrder { get { return m_sortingOrder; } set { m_sortingOrder = value; } }

        public RectHolder rectTransform { get { return m_rect ?? (m_rect = new RectHolder(this)); } }

        public float preferredWidth { get { return GetPreferredValues(m_text).x; } }
        public float preferredHeight { get { return GetPreferredValues(m_text).y; } }

        /// <summary>
        /// The size ignores characterSpacing, lineSpacing, autosizing and the font, all of which
        /// change the measured size in TextMeshPro.
        /// </summary>
        public Vector2 GetPreferredValues(string value)
        {
            string[] lines = Tags.Replace(value ?? "", "").Split('\n');
            int longest = 0;
            foreach (string line in lines)
                longest = Mathf.Max(longest, line.Length);
            return new Vector2(longest * CharWidth * m_fontSize, lines.Length * LineHeight * m_fontSize);
        }

        // Local-space box of the text, centred on the object.
        public Bounds bounds { get { return new Bounds(Vector3.zero, GetPreferredValues(m_text)); } }
        public Bounds textBounds { get { return bounds; } }

        /// <summary>
        /// Does nothing here; in TextMeshPro it rebuilds the text mesh and layout at once.
        /// </summary>
        public void ForceMeshUpdate() {}

        // The rect of the text's box: sizeDelta is its size, centred on the pivot.
        public class RectHolder
        {
            readonly TextMeshPro owner;
            internal RectHolder(TextMeshPro owner) { this.owner = owner; }
            public Vector2 sizeDelta { get { return owner.m_sizeDelta; } set { owner.m_sizeDelta = value; } }
            public Rect rect { get { Vector2 s = owner.m_sizeDelta; return new Rect(-s.x * 0.5f, -s.y * 0.5f, s.x, s.y); } }
        }
    }
}
