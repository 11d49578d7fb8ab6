// Stand-in for HOTween's TweenDelegate callback types (headless; see README).
namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent data);
    }
}
