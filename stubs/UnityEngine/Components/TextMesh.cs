// Stand-in for UnityEngine's TextMesh (headless: holds its text; nothing is drawn; see README).
namespace UnityEngine
{
    public class TextMesh : Component
    {
        string m_Text = "";
        Color m_Color = Color.white;

        public string text { get { return m_Text; } set { m_Text = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }
}
