using System;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.CustomControls
{
    /// <summary>
    /// A progress overlay for a long run. It may be reported to from any thread; the UI work is
    /// passed to its dispatcher. Reaching 100 percent, or a final report, hides it and runs the
    /// callback given to ShowProgressBar once.
    /// </summary>
    public partial class Progressbar : UserControl
    {
        private Action onDone;

        public Progressbar()
        {
            InitializeComponent();
        }

        public void ShowProgressBar(Action onDone)
        {
            Dispatcher.Invoke(() =>
            {
                this.onDone = onDone;
                Bar.Value = 0;
                Message.Text = string.Empty;
                Visibility = Visibility.Visible;
            });
        }

        /// <summary>
        /// Adds increment percent to the bar.
        /// </summary>
        public void ReportProgress(string message, double increment)
        {
            Dispatcher.BeginInvoke(new Action(() => Update(message, Bar.Value + increment, false)));
        }

        /// <summary>
        /// Sets the bar to percent; a final report ends the run wherever the bar stands.
        /// </summary>
        public void ReportProgress(string message, double percent, bool final)
        {
            Dispatcher.BeginInvoke(new Action(() => Update(message, percent, final)));
        }

        private void Update(string message, double percent, bool final)
        {
            Bar.Value = Math.Min(percent, 100);
            Message.Text = message;
            if (final || percent >= 100)
            {
                Visibility = Visibility.Collapsed;
                var done = onDone;
                onDone = null;
                done?.Invoke();
            }
        }
    }
}
