// Stand-in for UnityEngine's Physics (headless: only the gravity Rigidbody falls by; see README).
namespace UnityEngine
{
    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
    }
}
