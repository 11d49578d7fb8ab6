// Stand-in for UnityEngine's AsyncOperation: headless loads finish at once (see README).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public bool allowSceneActivation = true;
        public int priority;
    }
}
