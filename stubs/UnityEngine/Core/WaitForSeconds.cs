// Stand-in for UnityEngine's WaitForSeconds: resumes after that much scaled game time (headless; see README).
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
