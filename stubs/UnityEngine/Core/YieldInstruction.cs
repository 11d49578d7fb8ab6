// Stand-in for UnityEngine's YieldInstruction (headless; see README).
namespace UnityEngine
{
    public class YieldInstruction
    {
    }
}
