// Stand-in helper for HOTween's callbacks: one stored OnStart/OnUpdate/OnComplete... (headless; see README).
using UnityEngine;

namespace Holoville.HOTween.Core
{
    internal sealed class HOTweenCallback
    {
        private readonly TweenDelegate.TweenCallback plain;
        private readonly TweenDelegate.TweenCallbackWParms withParms;
        private readonly object[] parms;
        private readonly GameObject receiver;
        private readonly string method;
        private readonly object value;

        internal HOTweenCallback(TweenDelegate.TweenCallback plain) { this.plain = plain; }

        internal HOTweenCallback(TweenDelegate.TweenCallbackWParms withParms, object[] parms)
        {
            this.withParms = withParms;
            this.parms = parms;
        }

        internal HOTweenCallback(GameObject receiver, string method, object value)
        {
            this.receiver = receiver;
            this.method = method;
            this.value = value;
        }

        internal void Invoke(ABSTweenComponent tween)
        {
            if (plain != null) plain();
            else if (withParms != null) withParms(new TweenEvent(tween, parms));
            else if (receiver != null) {
                if (value == null) receiver.SendMessage(method);
                else receiver.SendMessage(method, value);
            }
        }
    }
}
