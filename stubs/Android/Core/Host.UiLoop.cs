// Stand-in for the Android platform: the host's UI thread (the main looper) with its queue.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.StandIn
{
    /// <summary>One dedicated UI thread running posted work in order; its SynchronizationContext brings awaits back to it.</summary>
    public sealed class UiLoop : SynchronizationContext
    {
        readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
        readonly object gate = new object();
        readonly Thread thread;
        int pendingTimers;
        volatile int starts;
        bool running;
        DateTime lastWork = DateTime.UtcNow;

        public UiLoop()
        {
            HttpWatch.Start();
            thread = new Thread(Run) { IsBackground = true, Name = "main" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        /// <summary>Called with every exception a posted item throws.</summary>
        public event Action<Exception> Error;

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (gate)
            {
                queue.Enqueue((d, state));
                Monitor.PulseAll(gate);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
            {
                d(state);
                return;
            }
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(_ =>
                {
                    try { d(state); }
                    catch (Exception e) { error = e; }
                    finally { done.Set(); }
                }, null);
                done.Wait();
            }
            if (error != null)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public void Post(Action action) => Post(_ => action(), null);

        public void PostDelayed(Action action, long delayMillis)
        {
            if (delayMillis <= 0)
            {
                Post(action);
                return;
            }
            Interlocked.Increment(ref pendingTimers);
            int start = starts;
            Timer timer = null;
            timer = new Timer(_ =>
            {
                timer.Dispose();
                // A delayed post of an app started before the last Restart dies with that app.
                if (start != starts) { return; }
                Post(action);
                Interlocked.Decrement(ref pendingTimers);
            });
            timer.Change(delayMillis, Timeout.Infinite);
        }

        /// <summary>A new start of the app, as a new process: delayed posts of the one before are dropped.</summary>
        public void Restart()
        {
            Interlocked.Increment(ref starts);
            Interlocked.Exchange(ref pendingTimers, 0);
        }

        /// <summary>Runs the action on the UI thread and waits for it.</summary>
        public void Invoke(Action action) => Send(_ => action(), null);

        public T Invoke<T>(Func<T> func)
        {
            T result = default;
            Send(_ => result = func(), null);
            return result;
        }

        /// <summary>Waits until no work has run, none is queued and no delayed post is due for idleMillis (or timeoutMillis passed).</summary>
        public bool WaitIdle(int idleMillis, int timeoutMillis = 60000)
        {
            var end = DateTime.UtcNow.AddMilliseconds(timeoutMillis);
            while (DateTime.UtcNow < end)
            {
                lock (gate)
                {
                    bool idle = queue.Count == 0 && !running && Volatile.Read(ref pendingTimers) == 0
                        && ThreadPool.PendingWorkItemCount == 0 && HttpWatch.InFlight <= 0;
                    if (!idle)
                    {
                        lastWork = DateTime.UtcNow;
                    }
                    else if ((DateTime.UtcNow - lastWork).TotalMilliseconds >= idleMillis)
                    {
                        return true;
                    }
                }
                Thread.Sleep(20);
            }
            return false;
        }

        void Run()
        {
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback d, object state) item;
                lock (gate)
                {
                    while (queue.Count == 0)
                    {
                        Monitor.Wait(gate);
                    }
                    item = queue.Dequeue();
                    running = true;
                }
                try
                {
                    item.d(item.state);
                }
                catch (Exception e)
                {
                    Error?.Invoke(e);
                }
                finally
                {
                    lock (gate)
                    {
                        running = false;
                        lastWork = DateTime.UtcNow;
                    }
                }
            }
        }
    }
}
