// Stand-in helper for UnityEngine's coroutine scheduler and Invoke timers (headless; see README).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Routines
    {
        internal const int Next = 0, Seconds = 1, Child = 2, EndOfFrame = 3, Fixed = 4;
        const double Eps = 1e-6;

        sealed class Timer
        {
            internal MonoBehaviour owner;
            internal string method;
            internal double due;
            internal float rate;
            internal bool cancelled;
        }

        static readonly List<Coroutine> all = new List<Coroutine>();
        static readonly List<Timer> timers = new List<Timer>();

        internal static void Clear() { all.Clear(); timers.Clear(); }

        internal static Coroutine Start(MonoBehaviour b, IEnumerator routine, string method)
        {
            if (routine == null) {
                Debug.LogError("StartCoroutine: the routine is null");
                return null;
            }
            if (!b || !b.gameObject.activeInHierarchy) {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (b ? b.name : "null") + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = b, routine = routine, method = method };
            all.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            if (co.done) return;
            bool more;
            try {
                more = co.routine.MoveNext();
            } catch (Exception e) {
                Debug.LogException(e);
                more = false;
            }
            if (co.done) return;
            if (!more) {
                Finish(co);
                return;
            }
            object y = co.routine.Current;
            co.frame = Engine.frameCount;
            // Any other yielded value, an AsyncOperation included, is treated like null and
            // resumes the next frame, while Unity waits for an AsyncOperation to be done.
            co.wait = Next;
            if (y is WaitForSeconds) {
                co.wait = Seconds;
                co.until = Engine.time + ((WaitForSeconds)y).seconds;
            } else if (y is WaitForEndOfFrame) {
                co.wait = EndOfFrame;
            } else if (y is WaitForFixedUpdate) {
                co.wait = Fixed;
            } else if (y is IEnumerator || y is Coroutine) {
                Coroutine child = y as Coroutine ?? Start(co.owner, (IEnumerator)y, null);
                if (child != null && !child.done) {
                    co.wait = Child;
                    child.waiters.Add(co);
                }
            }
        }

        static void Finish(Coroutine co)
        {
            co.done = true;
            foreach (Coroutine w in co.waiters.ToArray())
                if (!w.done && w.wait == Child) Advance(w);
            co.waiters.Clear();
        }

        internal static void Stop(MonoBehaviour b, Predicate<Coroutine> which)
        {
            foreach (Coroutine co in all)
                if (ReferenceEquals(co.owner, b) && !co.done && which(co)) co.done = true;
        }

        // The per-frame resume (null, WaitForSeconds, AsyncOperation...), after Update.
        internal static void ResumeFrame()
        {
            foreach (Coroutine co in all.ToArray()) {
                if (co.done || co.frame >= Engine.frameCount) continue;
                if (co.wait == Next || co.wait == Seconds && Engine.time + Eps >= co.until) Advance(co);
            }
            all.RemoveAll(c => c.done);
        }

        internal static void Resume(int kind)
        {
            foreach (Coroutine co in all.ToArray())
                if (!co.done && co.wait == kind) Advance(co);
        }

        internal static void Invoke(MonoBehaviour b, string method, float time, float rate)
        {
            if (Messages.Find(b.GetType(), method, null) == null) {
                Debug.LogError("Trying to Invoke method: " + b.GetType().Name + "." + method + " couldn't be called.");
                return;
            }
            timers.Add(new Timer { owner = b, method = method, due = Engine.time + time, rate = rate });
        }

        internal static void RunTimers()
        {
            foreach (Timer t in timers.ToArray()) {
                if (t.cancelled || t.owner.destroyed) {
                    t.cancelled = true;
                    continue;
                }
                if (Engine.time + Eps < t.due) continue;
                if (t.rate > 0f) t.due += t.rate;
                else t.cancelled = true;
                Messages.Call(t.owner, Messages.Find(t.owner.GetType(), t.method, null), null);
            }
            timers.RemoveAll(t => t.cancelled);
        }

        internal static void CancelInvoke(MonoBehaviour b, string method)
        {
            foreach (Timer t in timers)
                if (ReferenceEquals(t.owner, b) && (method == null || t.method == method)) t.cancelled = true;
        }

        internal static bool IsInvoking(MonoBehaviour b, string method)
        {
            return timers.Exists(t => !t.cancelled && ReferenceEquals(t.owner, b) && (method == null || t.method == method));
        }
    }
}
