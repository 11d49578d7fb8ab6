// Stand-in for UnityEngine's AudioClip (headless: a name and a length; a blank placeholder lasts 1 s; see README).
namespace UnityEngine
{
    public class AudioClip : Object
    {
        float m_Length = 1f;

        public AudioClip() { }

        public float length { get { return m_Length; } }
    }
}
