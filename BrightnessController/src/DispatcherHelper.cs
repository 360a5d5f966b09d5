using System;
using System.Windows.Threading;

namespace BrightnessController
{
    public static class DispatcherHelper
    {
        /// <summary>
        /// Runs the action once on the dispatcher after the delay; the dispatcher must be
        /// processing for it to run.
        /// </summary>
        public static void DelayInvoke(Dispatcher dispatcher, TimeSpan delay, Action action)
        {
            var timer = new DispatcherTimer(DispatcherPriority.Normal, dispatcher) { Interval = delay };
            timer.Tick += (sender, e) =>
            {
                timer.Stop();
                action();
            };
            timer.Start();
        }
    }
}
