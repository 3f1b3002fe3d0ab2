// Stand-in for Unity's coroutine scheduler: Coroutine and the yield instructions the scripts use.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        int readyFrame;
        float readyTime;
        bool endOfFrame;
        Coroutine waitFor;
        internal IEnumerator Root { get; private set; }

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Root = routine;
            stack.Push(routine);
        }

        internal bool Ready(bool endPhase)
        {
            if (endOfFrame) return endPhase && Time.frameCount >= readyFrame;
            if (endPhase || Time.frameCount < readyFrame) return false;
            if (waitFor != null) return waitFor.done;
            return Time.time >= readyTime;
        }

        // Runs the routine up to its next yield; nested IEnumerators run inside it.
        internal void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (System.Exception e) { Debug.LogException(e); done = true; return; }
                if (done) return;
                if (!moved)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                IEnumerator nested = y as IEnumerator;
                if (nested != null) { stack.Push(nested); continue; }
                waitFor = y as Coroutine;
                endOfFrame = y is WaitForEndOfFrame;
                WaitForSeconds ws = y as WaitForSeconds;
                readyTime = ws != null ? Time.time + ws.seconds : 0f;
                readyFrame = endOfFrame && !Time.inEndPhase ? Time.frameCount : Time.frameCount + 1;
                return;
            }
        }
    }
}
