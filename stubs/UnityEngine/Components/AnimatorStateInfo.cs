// Stand-in for UnityEngine's AnimatorStateInfo (headless: the name of the state an Animator was last told to play; see README).
namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        readonly string m_Name;

        internal AnimatorStateInfo(string name) { m_Name = name; }

        public bool IsName(string name) { return name == m_Name; }
    }
}
