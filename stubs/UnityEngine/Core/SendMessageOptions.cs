// Stand-in for UnityEngine's SendMessageOptions (headless; see README).
namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
