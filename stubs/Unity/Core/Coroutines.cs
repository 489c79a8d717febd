// Stand-in for Unity (coroutine scheduler): resumes coroutines once per frame after Update.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs each started coroutine at once up to its first wait, then ResumeAll resumes waiting
    /// ones once per frame. A coroutine whose owner is destroyed or inactive is dropped only when
    /// ResumeAll next reaches it. Unity instead stops it as soon as the GameObject is deactivated
    /// or destroyed, so a deactivate and reactivate in between lets it go on here.
    /// </summary>
    internal static class Coroutines
    {
        static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            running.Add(co);
            Step(co);
            return co;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in running)
            {
                if (co.owner == (object)owner)
                {
                    co.done = true;
                }
            }
            running.RemoveAll(co => co.done);
        }

        internal static void Clear()
        {
            running.Clear();
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends. A yielded IEnumerator
        /// (not a CustomYieldInstruction) runs nested at once; a CustomYieldInstruction that is already done does not wait.</summary>
        static void Step(Coroutine co)
        {
            co.lastStepFrame = Time.frameCount;
            co.waitingFor = null;
            while (co.stack.Count > 0 && !co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Messages.LogException(e);
                    co.done = true;
                    break;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                object y = top.Current;
                if (y is CustomYieldInstruction custom)
                {
                    if (!custom.keepWaiting)
                    {
                        continue;
                    }
                }
                else if (y is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                else if (y is WaitForSeconds wait)
                {
                    co.resumeAt = (Time.inFixedStep ? Time.fixedTimeD : Time.timeD) + wait.seconds;
                }
                co.waitingFor = y;
                return;
            }
            co.done = true;
            running.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waitingFor)
            {
                case WaitForSeconds _:
                    return Time.timeD >= co.resumeAt - 1e-6;
                case CustomYieldInstruction custom:
                    return !custom.keepWaiting;
                case AsyncOperation op:
                    return op.done;
                case Coroutine other:
                    return other.done;
                default:
                    return true;
            }
        }

        /// <summary>Resumes every coroutine whose wait is over (not those that already ran this frame).</summary>
        internal static void ResumeAll()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.done || co.lastStepFrame == Time.frameCount)
                {
                    continue;
                }
                if (!co.owner || !co.owner.gameObject.activeInHierarchy)
                {
                    co.done = true;
                    running.Remove(co);
                    continue;
                }
                if (Ready(co))
                {
                    Step(co);
                }
            }
        }
    }
}
