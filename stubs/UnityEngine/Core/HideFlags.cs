// Stand-in for UnityEngine's HideFlags (headless; see README): the start's dump leaves out hidden objects.
namespace UnityEngine
{
    [System.Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1 }
}
