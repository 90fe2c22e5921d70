// Stand-in for Unity's API: coroutines and the yield instructions. Not the engine; lets the game's scripts run.
using System;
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

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait { NextFrame, Seconds, FixedUpdate, EndOfFrame, Routine }

        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Wait wait;
        float resumeAt;
        int yieldedFrame;
        Coroutine awaited;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }

        // Whether the coroutine goes on in this phase of the frame loop.
        internal bool Ready(Wait phase)
        {
            if (done) return false;
            if (owner.destroyed || !owner.gameObject.activeInHierarchy) { Stop(); return false; }
            switch (wait)
            {
                case Wait.FixedUpdate: return phase == Wait.FixedUpdate;
                case Wait.EndOfFrame: return phase == Wait.EndOfFrame;
                case Wait.Routine: return phase == Wait.NextFrame && awaited.done;
                case Wait.Seconds: return phase == Wait.NextFrame && yieldedFrame < Time.frameCount && Time.time >= resumeAt;
                default: return phase == Wait.NextFrame && yieldedFrame < Time.frameCount;
            }
        }

        internal void Step()
        {
            while (stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (!moved) { stack.Pop(); continue; }
                object current = top.Current;
                yieldedFrame = Time.frameCount;
                if (current is IEnumerator nested) { stack.Push(nested); continue; }
                if (current is Coroutine other) { wait = Wait.Routine; awaited = other; }
                else if (current is WaitForSeconds w) { wait = Wait.Seconds; resumeAt = Time.time + w.seconds; }
                else if (current is WaitForFixedUpdate) wait = Wait.FixedUpdate;
                else if (current is WaitForEndOfFrame) wait = Wait.EndOfFrame;
                else wait = Wait.NextFrame;
                return;
            }
            Stop();
        }
    }
}
