using System;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.CustomControls
{
    /// <summary>
    /// A busy overlay whose progress runs from 0 to 1. It may be reported to from any thread.
    /// Reaching 1 hides it and queues the callback given to Start, so a caller that is still
    /// running is not blocked by it.
    /// </summary>
    public partial class ucSpinner : UserControl
    {
        private Action onDone;

        public ucSpinner()
        {
            InitializeComponent();
        }

        public void Start(Action onDone)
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
        /// Sets the progress to fraction (1 ends it); showMessage shows message under the bar.
        /// </summary>
        public void ReportProgress(string message, double fraction, bool showMessage)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                Bar.Value = Math.Min(fraction, 1);
                Message.Text = showMessage ? message : string.Empty;
                if (fraction >= 1)
                {
                    Visibility = Visibility.Collapsed;
                    var done = onDone;
                    onDone = null;
                    done?.Invoke();
                }
            }));
        }
    }
}
