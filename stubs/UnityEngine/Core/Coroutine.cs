// Stand-in for UnityEngine's Coroutine: a running routine that another may wait for (headless; see README).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal string method;
        internal bool done;
        internal int wait, frame;
        internal double until;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();

        internal Coroutine() {}
    }
}
