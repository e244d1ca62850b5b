// Stand-in for Unity's UnitySynchronizationContext (Unity engine): await continuations come back to the frame thread.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    // Posts are queued from any thread and run by Engine.Frame(); an async void method's exception arrives as a post and is logged.
    internal sealed class MainThreadContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<Tuple<SendOrPostCallback, object>> queue = new ConcurrentQueue<Tuple<SendOrPostCallback, object>>();
        private Thread pumpThread;

        public override void Post(SendOrPostCallback d, object state)
        {
            queue.Enqueue(Tuple.Create(d, state));
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == pumpThread || pumpThread == null)
            {
                d(state);
                return;
            }
            using (ManualResetEventSlim done = new ManualResetEventSlim())
            {
                Post(s =>
                {
                    try
                    {
                        d(s);
                    }
                    finally
                    {
                        done.Set();
                    }
                }, state);
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        // Runs what was posted before this call; what those post runs next frame.
        internal void Pump()
        {
            pumpThread = Thread.CurrentThread;
            int count = queue.Count;
            for (int i = 0; i < count; i++)
            {
                Tuple<SendOrPostCallback, object> item;
                if (!queue.TryDequeue(out item))
                {
                    break;
                }
                try
                {
                    item.Item1(item.Item2);
                }
                catch (Exception e)
                {
                    Engine.LogException(e);
                }
            }
        }

        internal void Drop()
        {
            Tuple<SendOrPostCallback, object> item;
            while (queue.TryDequeue(out item))
            {
            }
        }
    }
}
