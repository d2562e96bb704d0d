// Stand-in for the Android main looper: one UI loop for Device.BeginInvokeOnMainThread,
// Device.StartTimer, animations and the continuations of the app's awaits. It runs on the thread
// that started the platform, only when that thread pumps it.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace Stubs
{
    internal sealed class UiLoop : SynchronizationContext
    {
        private sealed class LoopTimer
        {
            public TimeSpan Interval;
            public Func<bool> Callback;
            public long DueTicks;
        }

        private readonly object _gate = new object();
        private readonly Queue<(SendOrPostCallback Callback, object State)> _queue = new Queue<(SendOrPostCallback, object)>();
        private readonly List<LoopTimer> _timers = new List<LoopTimer>();
        private readonly Stopwatch _clock = Stopwatch.StartNew();
        private int _operations;

        public UiLoop()
        {
            Thread = Thread.CurrentThread;
        }

        public Thread Thread { get; set; }

        /// <summary>
        /// Async void methods and event-based operations of the app that have begun and not yet
        /// ended.
        /// </summary>
        public int Operations => Volatile.Read(ref _operations);

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_gate)
            {
                _queue.Enqueue((d, state));
                Monitor.PulseAll(_gate);
            }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread == Thread)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                Exception error = null;
                Post(_ =>
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                    done.Set();
                }, null);
                done.Wait();
                if (error != null)
                {
                    throw error;
                }
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        public override void OperationStarted()
        {
            Interlocked.Increment(ref _operations);
        }

        public override void OperationCompleted()
        {
            Interlocked.Decrement(ref _operations);
            Wake();
        }

        /// <summary>
        /// Calls <paramref name="callback"/> on the loop every <paramref name="interval"/> until it
        /// returns false.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback)
        {
            lock (_gate)
            {
                _timers.Add(new LoopTimer { Interval = interval, Callback = callback, DueTicks = _clock.Elapsed.Ticks + interval.Ticks });
                Monitor.PulseAll(_gate);
            }
        }

        /// <summary>
        /// Wakes a <see cref="Wait"/>, e.g. when input arrives.
        /// </summary>
        public void Wake()
        {
            lock (_gate)
            {
                Monitor.PulseAll(_gate);
            }
        }

        /// <summary>
        /// Runs one queued callback or one due timer; false when there was none.
        /// </summary>
        public bool RunOne()
        {
            SendOrPostCallback callback = null;
            object state = null;
            LoopTimer timer = null;
            lock (_gate)
            {
                if (_queue.Count > 0)
                {
                    (callback, state) = _queue.Dequeue();
                }
                else
                {
                    timer = NextDueTimer();
                    if (timer != null)
                    {
                        _timers.Remove(timer);
                    }
                }
            }

            if (callback != null)
            {
                callback(state);
                return true;
            }
            if (timer != null)
            {
                if (timer.Callback())
                {
                    lock (_gate)
                    {
                        timer.DueTicks = _clock.Elapsed.Ticks + timer.Interval.Ticks;
                        _timers.Add(timer);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Waits until work is posted, a timer falls due, <see cref="Wake"/> is called or
        /// <paramref name="timeout"/> passes (infinite when null). Returns false on timeout.
        /// </summary>
        public bool Wait(TimeSpan? timeout, Func<bool> alsoWakeWhen = null)
        {
            long deadline = timeout.HasValue ? _clock.Elapsed.Ticks + timeout.Value.Ticks : long.MaxValue;
            lock (_gate)
            {
                while (true)
                {
                    if (_queue.Count > 0 || NextDueTimer() != null || (alsoWakeWhen != null && alsoWakeWhen()))
                    {
                        return true;
                    }
                    long now = _clock.Elapsed.Ticks;
                    long wakeAt = deadline;
                    foreach (var timer in _timers)
                    {
                        wakeAt = Math.Min(wakeAt, timer.DueTicks);
                    }
                    if (now >= deadline)
                    {
                        return false;
                    }
                    long waitTicks = Math.Min(wakeAt - now, TimeSpan.FromSeconds(1).Ticks);
                    Monitor.Wait(_gate, TimeSpan.FromTicks(Math.Max(waitTicks, TimeSpan.TicksPerMillisecond)));
                }
            }
        }

        private LoopTimer NextDueTimer()
        {
            long now = _clock.Elapsed.Ticks;
            LoopTimer next = null;
            foreach (var timer in _timers)
            {
                if (timer.DueTicks <= now && (next == null || timer.DueTicks < next.DueTicks))
                {
                    next = timer;
                }
            }
            return next;
        }
    }
}
