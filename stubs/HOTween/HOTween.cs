// Stand-in for HOTween's static entry point: creates, steps and kills tweens (headless; see README).
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    /// <summary>
    /// Keeps the live tweens in one list and steps them from a hidden runner object. It offers To,
    /// From, Kill, Pause, Play, Complete and IsTweening, but not HOTween's Restart, Rewind or
    /// Reverse by target.
    /// </summary>
    public static class HOTween
    {
        private static readonly List<ABSTweenComponent> tweens = new List<ABSTweenComponent>();
        private static HOTweenRunner runner;

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            var t = new Tweener(target, duration, parms, false);
            Add(t);
            return t;
        }

        public static Tweener From(object target, float duration, TweenParms parms)
        {
            var t = new Tweener(target, duration, parms, true);
            Add(t);
            return t;
        }

        // A Tweener or Sequence, an int (intId), a string (id), or a target whose tweens all stop.
        public static int Kill(object what)
        {
            int n = 0;
            foreach (var t in Find(what)) { t.Kill(); n++; }
            if (!(what is ABSTweenComponent) && !(what is int) && !(what is string)) {
                foreach (var t in tweens) {
                    if (t is Sequence s && s.KillParts(what)) n++;
                }
            }
            tweens.RemoveAll(t => t.killedFlag);
            return n;
        }

        public static int Kill()
        {
            int n = tweens.Count;
            foreach (var t in tweens) t.Kill();
            tweens.Clear();
            return n;
        }

        public static int Pause(object what)
        {
            var found = Find(what);
            foreach (var t in found) t.Pause();
            return found.Count;
        }

        public static int Play(object what)
        {
            var found = Find(what);
            foreach (var t in found) t.Play();
            return found.Count;
        }

        public static int Complete(object what)
        {
            var found = Find(what);
            foreach (var t in found) t.Complete();
            return found.Count;
        }

        public static bool IsTweening(object what)
        {
            foreach (var t in Find(what)) {
                if (!t.isPaused && !t.isComplete) return true;
            }
            return false;
        }

        private static List<ABSTweenComponent> Find(object what)
        {
            var found = new List<ABSTweenComponent>();
            foreach (var t in tweens) {
                if (t.killedFlag) continue;
                bool match;
                if (what is ABSTweenComponent) match = ReferenceEquals(t, what);
                else if (what is int) match = t.intId == (int)what;
                else if (what is string) match = t.id == (string)what;
                else match = t is Tweener tw && ReferenceEquals(tw.target, what);
                if (match) found.Add(t);
            }
            var c = what as ABSTweenComponent;
            if (c != null && c.inSequence && !c.killedFlag) found.Add(c);
            return found;
        }

        internal static void Add(ABSTweenComponent t)
        {
            if (runner == null) {
                var go = new GameObject("HOTween");
                go.hideFlags = HideFlags.HideInHierarchy;
                Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<HOTweenRunner>();
            }
            tweens.Add(t);
        }

        internal static void Remove(ABSTweenComponent t) { tweens.Remove(t); }

        internal static void Step(UpdateType type, float dt)
        {
            foreach (var t in tweens.ToArray()) {
                if (t.updateType != type) continue;
                try { t.Update(dt); } catch (System.Exception e) { Debug.LogException(e); }
            }
            tweens.RemoveAll(t => t.killedFlag);
        }

        internal static void Clear(HOTweenRunner from)
        {
            if (from != runner) return;
            tweens.Clear();
            runner = null;
        }
    }
}
