// Stand-in for UnityEngine's Space (headless; see README).
namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }
}
