// Stand-in for HOTween's common base of Tweener and Sequence: timing, loops, callbacks (headless; see README).
using System;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    /// <summary>
    /// Runs a tween's clock, loops and callbacks, but offers only Play, Pause, Restart, Kill and
    /// Complete as public controls, without HOTween's Rewind, Reverse, GoTo or timeScale.
    /// </summary>
    public abstract class ABSTweenComponent
    {
        public string id = "";
        public int intId = -1;
        public int loops = 1;
        public LoopType loopType = LoopType.Restart;
        public bool autoKillOnComplete = true;

        internal UpdateType updateType;
        internal HOTweenCallback onStart, onUpdate, onStepComplete, onComplete, onPlay, onPause;
        internal float delayLeft;
        internal bool inSequence;
        protected float _duration;
        private float _fullElapsed, loopElapsed;
        private int loop;
        private bool started, played, killed, partDone;

        public float duration { get { return _duration; } }
        public float elapsed { get { return loopElapsed; } }
        public float fullElapsed { get { return _fullElapsed; } }
        public bool isPaused { get; private set; }
        public bool isComplete { get; private set; }

        protected ABSTweenComponent(bool paused) { isPaused = paused; }

        // Captures start values when the tween first runs; renders time t of one loop.
        internal abstract void Startup();
        internal abstract void Render(float t, int loopIndex);
        internal virtual bool TargetGone() { return false; }
        internal bool killedFlag { get { return killed; } }

        public void Play()
        {
            if (killed || !isPaused) return;
            isPaused = false;
            played = true;
            Fire(onPlay);
        }

        public void Pause()
        {
            if (killed || isPaused) return;
            isPaused = true;
            Fire(onPause);
        }

        public void Restart()
        {
            if (killed) return;
            isComplete = false;
            if (started) { loop = 0; GoTo(0f, false); }
            Play();
        }

        /// <summary>
        /// Kill only sets a flag here, whereas HOTween's own Kill also removes the tween from
        /// HOTween at once. In this code the entry stays in HOTween's list until the next
        /// HOTween.Step or HOTween.Kill call drops killed tweens.
        /// </summary>
        public void Kill()
        {
            killed = true;
        }

        public void Complete()
        {
            if (killed || isComplete) return;
            if (!started) { started = true; Startup(); Fire(onStart); }
            if (loops < 0) loops = loop + 1;
            GoTo(_duration * Math.Max(1, loops), true);
        }

        internal void Update(float dt)
        {
            if (killed || isPaused || isComplete) return;
            if (!played) { played = true; Fire(onPlay); }
            if (delayLeft > 0f) {
                delayLeft -= dt;
                if (delayLeft > 0f) return;
                dt = -delayLeft;
                delayLeft = 0f;
            }
            if (TargetGone()) { killed = true; return; }
            if (!started) { started = true; Startup(); Fire(onStart); }
            GoTo(_fullElapsed + dt, true);
        }

        private void GoTo(float pos, bool callbacks)
        {
            int count = Math.Max(1, loops);
            bool done = loops >= 0 && pos >= _duration * count;
            if (done) pos = _duration * count;
            int target = done ? count - 1 : (_duration > 0f ? (int)(pos / _duration) : 0);
            while (loop < target) {
                RenderLoop(_duration, loop);
                loop++;
                if (callbacks) Fire(onStepComplete);
                if (killed) return;
            }
            _fullElapsed = pos;
            loopElapsed = done ? _duration : pos - loop * _duration;
            RenderLoop(loopElapsed, loop);
            if (!callbacks) return;
            Fire(onUpdate);
            if (!done || killed) return;
            isComplete = true;
            Fire(onStepComplete);
            Fire(onComplete);
            if (autoKillOnComplete) killed = true;
        }

        private void RenderLoop(float t, int index)
        {
            bool back = loopType == LoopType.Yoyo && index % 2 == 1;
            Render(back ? _duration - t : t, loopType == LoopType.Incremental ? index : 0);
        }

        // Driven by a Sequence: show local time t (clamped to one loop).
        internal void PartGoTo(float t)
        {
            if (killed) return;
            if (TargetGone()) { killed = true; return; }
            t = t >= _duration - 1e-5f ? _duration : Math.Max(0f, t);
            if (!started) { started = true; Startup(); Fire(onStart); }
            else if (t == loopElapsed) return;
            loopElapsed = t;
            Render(t, 0);
            Fire(onUpdate);
            if (t < _duration) partDone = false;
            else if (!partDone) { partDone = true; Fire(onComplete); }
        }

        internal void PartReset()
        {
            if (killed || !started) return;
            loopElapsed = 0f;
            partDone = false;
            Render(0f, 0);
        }

        internal void Fire(HOTweenCallback callback)
        {
            if (callback != null) callback.Invoke(this);
        }
    }
}
