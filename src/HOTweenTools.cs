// Delayed calls through HOTween: a tween of a small holder object that calls back when it ends.
using System;
using Holoville.HOTween;
using Holoville.HOTween.Core;

public static class HOTweenTools
{
    class DelayHolder
    {
        public float progress;
    }

    public static Tweener Invoke(TweenDelegate.TweenCallback callback, float delay, UpdateType updateType)
    {
        return HOTween.To(new DelayHolder(), delay, new TweenParms().Prop("progress", 1f).UpdateType(updateType).OnComplete(callback));
    }

    public static Tweener Invoke1(Action<object> callback, object arg, float delay, UpdateType updateType)
    {
        return Invoke(() => callback(arg), delay, updateType);
    }
}
