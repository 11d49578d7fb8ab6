// Stand-in for UnityEngine's AndroidJavaClass (headless: see AndroidJavaObject; see README).
namespace UnityEngine
{
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
