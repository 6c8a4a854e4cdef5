// Stand-in for the Windows API (Windows.System.Threading.ThreadPoolTimer), not the real Windows Runtime: a one-shot
// .NET timer that fires on a pool thread and is kept alive until it has fired.
using System;
using System.Collections.Generic;
using System.Threading;

namespace Windows.System.Threading
{
    public delegate void TimerElapsedHandler(ThreadPoolTimer timer);

    public sealed class ThreadPoolTimer
    {
        static readonly HashSet<ThreadPoolTimer> pending = new HashSet<ThreadPoolTimer>();
        Timer timer;

        public static ThreadPoolTimer CreateTimer(TimerElapsedHandler handler, TimeSpan delay)
        {
            var t = new ThreadPoolTimer();
            lock (pending) pending.Add(t);
            t.timer = new Timer(_ =>
            {
                lock (pending) pending.Remove(t);
                t.timer.Dispose();
                handler(t);
            }, null, delay, global::System.Threading.Timeout.InfiniteTimeSpan);
            return t;
        }

        public void Cancel() { timer.Dispose(); lock (pending) pending.Remove(this); }
    }
}
