// Stand-in for Mono.Android: the main thread's message queue (Android's main Looper), run by whoever drives the stand-in device.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Android.OS
{
    /// <summary>
    /// Actions posted for the main thread, each with the time it falls due. They run only when the
    /// host pumps (Instrumentation.WaitForIdleSync or RunMainLoopFor), on the pumping thread, which
    /// thereby is the main thread. An exception from an action reaches the pumping caller, as an
    /// uncaught exception on Android's main thread ends the app.
    /// </summary>
    internal static class MainQueue
    {
        private static readonly object _lock = new object();
        private static readonly List<(long Due, long Order, Action Action)> _entries = new List<(long, long, Action)>();
        private static readonly AutoResetEvent _posted = new AutoResetEvent(false);
        private static long _order;
        private static int _mainThreadId = -1;

        internal static bool IsMainThread => System.Environment.CurrentManagedThreadId == _mainThreadId;

        /// <summary>
        /// Makes this thread the main thread. Like Android's main thread it gets a synchronization
        /// context that posts to the queue, unless it has one already (a test runner's).
        /// </summary>
        internal static void SetMainThread()
        {
            _mainThreadId = System.Environment.CurrentManagedThreadId;
            if (SynchronizationContext.Current == null)
            {
                SynchronizationContext.SetSynchronizationContext(new MainQueueSynchronizationContext());
            }
        }

        internal static void Post(Action action) => PostDelayed(action, TimeSpan.Zero);

        internal static void PostDelayed(Action action, TimeSpan delay)
        {
            lock (_lock)
            {
                _entries.Add((System.Environment.TickCount64 + (long)delay.TotalMilliseconds, _order++, action));
            }

            _posted.Set();
        }

        /// <summary>
        /// Runs every action that is due, including those they post, until none is due.
        /// </summary>
        internal static void RunUntilIdle()
        {
            SetMainThread();
            while (TakeDue(out var action))
            {
                action();
            }
        }

        /// <summary>
        /// Keeps running the queue for the given time, waking for delayed actions and for actions
        /// that other threads post.
        /// </summary>
        internal static void RunFor(TimeSpan duration)
        {
            var end = System.Environment.TickCount64 + (long)duration.TotalMilliseconds;
            while (true)
            {
                RunUntilIdle();
                var now = System.Environment.TickCount64;
                if (now >= end)
                {
                    return;
                }

                long wake;
                lock (_lock)
                {
                    wake = end;
                    foreach (var entry in _entries)
                    {
                        wake = Math.Min(wake, entry.Due);
                    }
                }

                _posted.WaitOne((int)Math.Max(0, wake - now));
            }
        }

        private static bool TakeDue(out Action action)
        {
            lock (_lock)
            {
                var now = System.Environment.TickCount64;
                var index = -1;
                for (var i = 0; i < _entries.Count; i++)
                {
                    var entry = _entries[i];
                    if (entry.Due <= now && (index < 0 || entry.Due < _entries[index].Due || (entry.Due == _entries[index].Due && entry.Order < _entries[index].Order)))
                    {
                        index = i;
                    }
                }

                action = index < 0 ? null : _entries[index].Action;
                if (index >= 0)
                {
                    _entries.RemoveAt(index);
                }

                return action != null;
            }
        }
    }

    internal sealed class MainQueueSynchronizationContext : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => MainQueue.Post(() => d(state));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (MainQueue.IsMainThread)
            {
                d(state);
                return;
            }

            using var done = new ManualResetEventSlim();
            MainQueue.Post(() =>
            {
                try
                {
                    d(state);
                }
                finally
                {
                    done.Set();
                }
            });
            done.Wait();
        }

        public override SynchronizationContext CreateCopy() => this;
    }
}
