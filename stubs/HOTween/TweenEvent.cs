// Stand-in for HOTween's TweenEvent (headless; see README).
namespace Holoville.HOTween
{
    public class TweenEvent
    {
        public readonly ABSTweenComponent tween;
        public readonly object[] parms;

        public TweenEvent(ABSTweenComponent tween, object[] parms)
        {
            this.tween = tween;
            this.parms = parms;
        }
    }
}
