// Stand-in for HOTween's shared tween/sequence parameter builder (headless; see README).
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public abstract class ABSTweenParms<T> where T : ABSTweenParms<T>
    {
        internal string id = "";
        internal int intId = -1;
        internal int loops = 1;
        /// <summary>
        /// Defaults here are fixed at one loop, Restart and Update, while HOTween takes the loop
        /// type and update type defaults from HOTween.defLoopType and HOTween.defUpdateType, which
        /// code can change.
        /// </summary>
        internal LoopType loopType = LoopType.Restart;
        internal Holoville.HOTween.UpdateType updateType = Holoville.HOTween.UpdateType.Update;
        internal bool autoKill = true;
        internal HOTweenCallback onStart, onUpdate, onStepComplete, onComplete, onPlay, onPause;

        public T Id(string id) { this.id = id; return (T)this; }
        public T IntId(int intId) { this.intId = intId; return (T)this; }
        public T Loops(int loops) { this.loops = loops; return (T)this; }
        public T Loops(int loops, LoopType loopType) { this.loops = loops; this.loopType = loopType; return (T)this; }
        public T UpdateType(UpdateType updateType) { this.updateType = updateType; return (T)this; }
        public T AutoKill(bool active) { autoKill = active; return (T)this; }

        public T OnStart(TweenDelegate.TweenCallback f) { onStart = new HOTweenCallback(f); return (T)this; }
        public T OnStart(TweenDelegate.TweenCallbackWParms f, params object[] parms) { onStart = new HOTweenCallback(f, parms); return (T)this; }
        public T OnUpdate(TweenDelegate.TweenCallback f) { onUpdate = new HOTweenCallback(f); return (T)this; }
        public T OnUpdate(TweenDelegate.TweenCallbackWParms f, params object[] parms) { onUpdate = new HOTweenCallback(f, parms); return (T)this; }
        public T OnStepComplete(TweenDelegate.TweenCallback f) { onStepComplete = new HOTweenCallback(f); return (T)this; }
        public T OnStepComplete(TweenDelegate.TweenCallbackWParms f, params object[] parms) { onStepComplete = new HOTweenCallback(f, parms); return (T)this; }
        public T OnComplete(TweenDelegate.TweenCallback f) { onComplete = new HOTweenCallback(f); return (T)this; }
        public T OnComplete(TweenDelegate.TweenCallbackWParms f, params object[] parms) { onComplete = new HOTweenCallback(f, parms); return (T)this; }
        public T OnComplete(GameObject receiver, string method, object value = null) { onComplete = new HOTweenCallback(receiver, method, value); return (T)this; }
        public T OnPlay(TweenDelegate.TweenCallback f) { onPlay = new HOTweenCallback(f); return (T)this; }
        public T OnPlay(TweenDelegate.TweenCallbackWParms f, params object[] parms) { onPlay = new HOTweenCallback(f, parms); return (T)this; }
        public T OnPause(TweenDelegate.TweenCallback f) { onPause = new HOTweenCallback(f); return (T)this; }
        public T OnPause(TweenDelegate.TweenCallbackWParms f, params object[] parms) { onPause = new HOTweenCallback(f, parms); return (T)this; }

        internal void ApplyTo(ABSTweenComponent c)
        {
            c.id = id;
            c.intId = intId;
            c.loops = loops;
            c.loopType = loopType;
            c.updateType = updateType;
            c.autoKillOnComplete = autoKill;
            c.onStart = onStart;
            c.onUpdate = onUpdate;
            c.onStepComplete = onStepComplete;
            c.onComplete = onComplete;
            c.onPlay = onPlay;
            c.onPause = onPause;
        }
    }
}
