// Stand-in for UnityEngine's MonoBehaviour: coroutines, Invoke timers and the script messages' state (headless; see README).
using System;
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, onEnabled, started, actionsMade;
        internal Action update, lateUpdate, fixedUpdate;

        /// <summary>
        /// Not part of Unity's public class: fills the update, lateUpdate and fixedUpdate delegates
        /// on the first call only, and later calls leave them as they are.
        /// </summary>
        internal void MakeActions()
        {
            if (actionsMade) return;
            actionsMade = true;
            update = Messages.Action(this, "Update");
            lateUpdate = Messages.Action(this, "LateUpdate");
            fixedUpdate = Messages.Action(this, "FixedUpdate");
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Routines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = Messages.Find(GetType(), methodName, value);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType)) {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            IEnumerator routine;
            try {
                routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            } catch (TargetInvocationException e) {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            return Routines.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Routines.Stop(this, c => c.routine == routine); }
        public void StopCoroutine(Coroutine routine) { Routines.Stop(this, c => c == routine); }
        public void StopCoroutine(string methodName) { Routines.Stop(this, c => c.method == methodName); }
        public void StopAllCoroutines() { Routines.Stop(this, c => true); }

        public void Invoke(string methodName, float time) { Routines.Invoke(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Routines.Invoke(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Routines.CancelInvoke(this, null); }
        public void CancelInvoke(string methodName) { Routines.CancelInvoke(this, methodName); }
        public bool IsInvoking() { return Routines.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Routines.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
