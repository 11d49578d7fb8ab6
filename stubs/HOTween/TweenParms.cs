// Stand-in for HOTween's TweenParms (headless; see README).
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class TweenParms : ABSTweenParms<TweenParms>
    {
        internal readonly List<HOTweenProp> props = new List<HOTweenProp>();
        internal EaseType easeType = EaseType.EaseOutQuad;
        internal float delay;

        public TweenParms Prop(string name, object value) { return Prop(name, value, false); }

        public TweenParms Prop(string name, object value, bool isRelative)
        {
            props.Add(new HOTweenProp(name, value, isRelative));
            return this;
        }

        /// <summary>
        /// The ease starts fixed at EaseOutQuad here; HOTween instead starts from its settable
        /// HOTween.defEaseType.
        /// </summary>
        public TweenParms Ease(EaseType easeType) { this.easeType = easeType; return this; }
        public TweenParms Delay(float delay) { this.delay = delay; return this; }
    }
}
