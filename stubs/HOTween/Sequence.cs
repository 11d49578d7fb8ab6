// Stand-in for HOTween's Sequence: runs tweens and intervals one after another (headless; see README).
using System.Collections.Generic;

namespace Holoville.HOTween
{
    /// <summary>
    /// HOTween's Sequence also has Prepend and PrependInterval, which this stub lacks.
    /// </summary>
    public class Sequence : ABSTweenComponent
    {
        private struct Part
        {
            public float start;
            public ABSTweenComponent tween;
        }

        private readonly List<Part> parts = new List<Part>();

        public Sequence() : this(new SequenceParms()) { }

        public Sequence(SequenceParms parms) : base(true)
        {
            parms.ApplyTo(this);
            HOTween.Add(this);
        }

        public float Append(ABSTweenComponent tween)
        {
            return Insert(_duration, tween);
        }

        public float AppendInterval(float duration)
        {
            _duration += duration;
            return _duration;
        }

        public float Insert(float time, ABSTweenComponent tween)
        {
            HOTween.Remove(tween);
            tween.inSequence = true;
            parts.Add(new Part { start = time, tween = tween });
            if (time + tween.duration > _duration) _duration = time + tween.duration;
            return _duration;
        }

        internal override void Startup() { }

        internal override void Render(float t, int loopIndex)
        {
            for (int i = parts.Count - 1; i >= 0; i--) {
                if (parts[i].start > t) parts[i].tween.PartReset();
            }
            for (int i = 0; i < parts.Count; i++) {
                if (parts[i].start <= t) parts[i].tween.PartGoTo(t - parts[i].start);
            }
        }

        internal bool KillParts(object target)
        {
            bool any = false;
            foreach (var p in parts) {
                if (p.tween is Tweener tw && ReferenceEquals(tw.target, target) && !tw.killedFlag) { tw.Kill(); any = true; }
                else if (p.tween is Sequence s && s.KillParts(target)) any = true;
            }
            return any;
        }
    }
}
