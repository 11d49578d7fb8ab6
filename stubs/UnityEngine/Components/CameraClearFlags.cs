// Stand-in for UnityEngine's CameraClearFlags (headless; see README).
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
}
