// Stand-in for UnityEngine's coroutines (Unity engine): Coroutine, YieldInstruction, WaitForSeconds and their scheduler.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool stopped;
        internal bool done;
        internal float resumeAt;
        internal Coroutine waitFor;
        internal int steppedFrame = -1;

        internal bool Finished
        {
            get { return done || stopped; }
        }
    }

    // Steps the running coroutines: null or anything unknown waits a frame, WaitForSeconds until Time.time reaches it,
    // an IEnumerator runs nested, a Coroutine is waited for.
    internal static class Coroutines
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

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
                    co.stopped = true;
                }
            }
        }

        internal static void Clear()
        {
            foreach (Coroutine co in running)
            {
                co.stopped = true;
            }
            running.Clear();
        }

        internal static void Run()
        {
            foreach (Coroutine co in running.ToArray())
            {
                if (co.Finished || co.steppedFrame == Time.frameCount)
                {
                    continue;
                }
                if (co.owner.destroyed)
                {
                    co.stopped = true;
                    continue;
                }
                if (co.waitFor != null && !co.waitFor.Finished || Time.time < co.resumeAt)
                {
                    continue;
                }
                Step(co);
            }
            running.RemoveAll(c => c.Finished);
        }

        private static void Step(Coroutine co)
        {
            Engine.EnsureContext();
            co.steppedFrame = Time.frameCount;
            co.waitFor = null;
            co.resumeAt = 0f;
            while (true)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                    co.done = true;
                    return;
                }
                if (co.stopped)
                {
                    return;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                        return;
                    }
                    continue;
                }
                object yielded = top.Current;
                if (yielded is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                if (yielded is WaitForSeconds wait)
                {
                    co.resumeAt = Time.time + wait.seconds;
                }
                else if (yielded is Coroutine other)
                {
                    co.waitFor = other;
                }
                return;
            }
        }
    }
}
