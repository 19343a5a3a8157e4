/*
 * Clears a WPF ListView's items once after a delay, using one static timer and one static target
 * that every caller shares. TimedClear stores the target, starts the timer and attaches the
 * handler. When the timer fires, the handler clears the items and stops the timer.
 */
using System.Timers;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class FormControlExtensions
    {
        private static ListView ToClear { get; set; }

        private static System.Timers.Timer timer = new System.Timers.Timer();

        public static void TimedClear(this ListView source, int interval)
        {
            // A second call before the timer fires replaces this target, so only the latest
            // ListView is cleared.
            ToClear = source;
            timer.Enabled = true;
            timer.Interval = interval;
            // The handler is removed before it is added, so the shared timer holds it once.
            timer.Elapsed -= new ElapsedEventHandler(HandleClearLabelTimerElapsed);
            timer.Elapsed += new ElapsedEventHandler(HandleClearLabelTimerElapsed);
        }

        public static void HandleClearLabelTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // Elapsed runs off the UI thread, so the clear is sent through the application
            // dispatcher.
            Application.Current.Dispatcher.Invoke(new System.Action(() => { ToClear.Items.Clear(); }));
            timer.Stop();
        }
    }
}
