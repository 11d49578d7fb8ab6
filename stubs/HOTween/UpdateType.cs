// Stand-in for HOTween's UpdateType enum (headless; see README).
namespace Holoville.HOTween
{
    public enum UpdateType { Update, LateUpdate, FixedUpdate, TimeScaleIndependentUpdate }
}
