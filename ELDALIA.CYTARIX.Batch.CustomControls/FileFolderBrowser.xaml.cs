using ELDALIA.CYTARIX.Batch.ValidationRules;
using Microsoft.Win32;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.CustomControls
{
    /// <summary>
    /// A path text box with a browse button. The button picks a file, or the folder the dialog is
    /// in when the folder entry is accepted. The text is bound, so FormValidation can mark it.
    /// </summary>
    public partial class FileFolderBrowser : UserControl
    {
        private const string FolderEntry = "Select this folder";
        public FileFolderBrowser()
        {
            InitializeComponent();
            txtPath.DataContext = new PathValue();
        }

        /// <summary>
        /// Shows filePath. isFile is true when a new, empty choice is being started, which also
        /// clears an invalid mark left from the last one.
        /// </summary>
        public void SetControlValue(string filePath, bool isFile)
        {
            txtPath.Text = filePath;
            if (isFile)
                txtPath.ClearInvalidControlMessage();
        }

        /// <summary>
        /// The path as entered; trimmed also drops surrounding spaces and quotes, as left by a
        /// pasted path.
        /// </summary>
        public string GetControlValue(bool trimmed = false)
        {
            return trimmed ? txtPath.Text?.Trim().Trim('"') : txtPath.Text;
        }

        public TextBox GetControl() => txtPath;

        /// <summary>
        /// A path is required; with mustExist the file or folder must also exist. The control
        /// shows its own error message.
        /// </summary>
        public bool IsValid(bool mustExist = false)
        {
            var path = GetControlValue(true);
            var result = new Required().Validate(path, System.Globalization.CultureInfo.CurrentCulture);
            if (!result.IsValid)
            {
                txtPath.ShowInvalidControlMessage(result.ErrorContent);
                return false;
            }
            if (mustExist && !File.Exists(path) && !Directory.Exists(path))
            {
                txtPath.ShowInvalidControlMessage("File or folder not found");
                return false;
            }
            txtPath.ClearInvalidControlMessage();
            return true;
        }

        private void btnBrowse_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { CheckFileExists = false, ValidateNames = false, FileName = FolderEntry };
            var current = GetControlValue(true);
            if (Directory.Exists(current))
                dialog.InitialDirectory = current;
            else if (File.Exists(current))
                dialog.InitialDirectory = Path.GetDirectoryName(current);

            if (dialog.ShowDialog() == true)
            {
                var chosen = Path.GetFileName(dialog.FileName) == FolderEntry ? Path.GetDirectoryName(dialog.FileName) : dialog.FileName;
                txtPath.Text = chosen;
                txtPath.ClearInvalidControlMessage();
            }
        }

        private class PathValue
        {
            public string Path { get; set; }
        }
    }
}
