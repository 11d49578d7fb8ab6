// Stand-in for HOTween's Tweener: animates fields/properties of one target (headless; see README).
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class Tweener : ABSTweenComponent
    {
        private readonly object _target;
        private readonly List<HOTweenProp> props = new List<HOTweenProp>();
        private readonly EaseType easeType;
        private readonly bool isFrom;

        public object target { get { return _target; } }

        internal Tweener(object target, float duration, TweenParms parms, bool isFrom) : base(false)
        {
            _target = target;
            _duration = duration;
            this.isFrom = isFrom;
            easeType = parms.easeType;
            delayLeft = parms.delay;
            parms.ApplyTo(this);
            foreach (var p in parms.props) {
                var bound = p.Bind(target);
                // A property that does not bind to the target is dropped silently here, while
                // HOTween logs a warning for it.
                if (bound == null) continue;
                props.Add(bound);
                if (isFrom) bound.CaptureFrom(target);
            }
        }

        internal override void Startup()
        {
            if (isFrom) return;
            foreach (var p in props) p.CaptureTo(_target);
        }

        internal override void Render(float t, int loopIndex)
        {
            float e = HOTweenEase.Evaluate(easeType, _duration > 0f ? t / _duration : 1f);
            foreach (var p in props) p.Render(_target, e, loopIndex);
        }

        internal override bool TargetGone()
        {
            var o = _target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }
    }
}
