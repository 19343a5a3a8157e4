using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.CustomControls
{
    /// <summary>
    /// Holds a message that one page leaves for the next one to show.
    /// </summary>
    public partial class MessagePassThrough : UserControl
    {
        private string message;

        public MessagePassThrough()
        {
            InitializeComponent();
        }

        public void SetMessage(string message) => this.message = message;

        public string GetMessage() => message;
    }
}
