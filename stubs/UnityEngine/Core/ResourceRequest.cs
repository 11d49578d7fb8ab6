// Stand-in for UnityEngine's ResourceRequest: the result of Resources.LoadAsync, done at once (headless; see README).
namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation
    {
        internal Object loaded;

        public Object asset { get { return loaded; } }
    }
}
