// Stand-in for UnityEngine's WaitForEndOfFrame (headless; see README).
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
