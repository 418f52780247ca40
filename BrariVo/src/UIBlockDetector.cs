/*
 * Measures how long the UI dispatcher goes without running a high-priority tick. The two timers
 * share one stopwatch under a lock.
 */
using System.Diagnostics;
using System.Threading;
using System.Windows.Threading;
using System;

namespace BrariVo
{
    public class UIBlockDetector
    {
        private static System.Threading.Timer _timer;

        public UIBlockDetector(int maxFreezeTimeInMilliseconds = 250)
        {
            var sw = new Stopwatch();
            // Every 10 ms, at Send priority on the constructing thread's dispatcher, the stopwatch
            // is restarted. The thread-pool timer then reads the elapsed time and compares it with
            // the limit.
            new DispatcherTimer(TimeSpan.FromMilliseconds(10), DispatcherPriority.Send,
                (sender, args) =>
                {
                    lock (sw)
                        sw.Restart();
                }, Dispatcher.CurrentDispatcher);

            _timer = new Timer(state =>
            {
                lock (sw)
                {
                    var timePassed = sw.ElapsedMilliseconds;
                    if (timePassed <= maxFreezeTimeInMilliseconds)
                        return;
                }
            }, null, TimeSpan.FromMilliseconds(0), TimeSpan.FromMilliseconds(10));
        }
    }
}
