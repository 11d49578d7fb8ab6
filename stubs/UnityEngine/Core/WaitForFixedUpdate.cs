// Stand-in for UnityEngine's WaitForFixedUpdate (headless; see README).
namespace UnityEngine
{
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }
}
