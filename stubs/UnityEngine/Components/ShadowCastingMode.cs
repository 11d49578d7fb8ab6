// Stand-in for UnityEngine.Rendering's ShadowCastingMode (headless; see README).
namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
}
