// Stand-in for HOTween's LoopType enum (headless; see README).
namespace Holoville.HOTween
{
    public enum LoopType { Restart, Yoyo, Incremental }
}
