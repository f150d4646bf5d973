// Stand-in for the Unity engine (UnityEngine): plain working form so the app's scripts run; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    // Resumes after the given seconds of scaled time (at least one frame later).
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    // Resumes at the end of the frame, after LateUpdate and OnGUI.
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    // Checked once a frame; the coroutine waits while keepWaiting is true.
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }

    // A running coroutine; yielding it waits until it has finished.
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        object waitOn;          // WaitForSeconds or Coroutine; null = next frame
        double resumeAt;
        int yieldFrame;
        internal bool atEndOfFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            root = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        internal void Stop() { done = true; stack.Clear(); }

        // Ready in the pass after Update (endOfFrame false) or in the end-of-frame pass (endOfFrame true).
        internal bool Ready(bool endOfFrame)
        {
            if (done || atEndOfFrame != endOfFrame) return false;
            if (endOfFrame) return true;
            if (Time.frameCount <= yieldFrame) return false;
            if (waitOn is WaitForSeconds) return Time.timeD >= resumeAt - 1e-6;
            if (waitOn is Coroutine) return ((Coroutine)waitOn).done;
            return true;
        }

        // Runs the routine to its next yield; a yielded IEnumerator (also a CustomYieldInstruction) runs nested.
        internal void Advance()
        {
            while (!done)
            {
                if (stack.Count == 0) { done = true; return; }
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!more) { stack.Pop(); continue; }
                object y = top.Current;
                waitOn = null;
                atEndOfFrame = false;
                yieldFrame = Time.frameCount;
                if (y is WaitForSeconds)
                {
                    waitOn = y;
                    resumeAt = Time.timeD + ((WaitForSeconds)y).seconds;
                }
                else if (y is WaitForEndOfFrame) atEndOfFrame = true;
                else if (y is Coroutine) waitOn = y;
                else if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
                return;
            }
        }
    }
}
