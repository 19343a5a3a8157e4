/*
 * Collects the first settings of a batch job (name, folder, file type, delimiter, header and
 * ordering flags), either for a new BatchJob or for one passed in to be edited. The constructor
 * fills both combo boxes and, for an existing job, copies its stored values into the controls. The
 * two selection handlers enable the delimiter combo and the custom delimiter text box only when
 * the choice above them calls for it. The save handler runs every check, writes the control values
 * back onto the job, and MoveNextStep picks the next page from the file type and delimiter.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.CustomControls;

namespace ELDALIA.CYTARIX.Batch.Configuration.NewJob
{
    /// <summary>
    /// Interaction logic for JobName.xaml
    /// </summary>    
    /// 
    public partial class JobName : Page
    {
        /// <summary>
        /// The job being created or edited; it is also the DataContext, and the same instance is
        /// handed to the next page.
        /// </summary>
        private BatchJob batchJob;
        /// <summary>
        /// Header setting as loaded from an existing job, kept so that unchecking the box warns
        /// only when the saved job had headers; it stays false for new jobs.
        /// </summary>
        private bool _hadHeaders;

        public JobName(BatchJob existingBatchJob = null)
        {
            InitializeComponent();
            ddlFileType.ItemsSource<JobFileTypes>();
            ddlDelimitor.ItemsSource<JobFileTypeDelimitors>();

            if (existingBatchJob == null)
            {
                batchJob = new BatchJob();
            }
            else
            {
                batchJob = existingBatchJob;
                fileFolderBrowser.SetControlValue(filePath: batchJob.FilePathLocation, isFile: false);
                // Existing jobs store HasHeaders as 1 or 0 and RunInOrder as the string "True" or
                // "False"; these lines read that format, which the save handler writes back.
                _hadHeaders = batchJob.HasHeaders == 1;
                ckbHadHeaders.IsChecked = _hadHeaders;
                ckbProcessInOrder.IsChecked = batchJob.RunInOrder == "True";
            }

            // Set after the job is chosen, so bindings see either the new empty job or the loaded
            // one.
            this.DataContext = batchJob;
        }

        private void ddlFileType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any earlier delimiter error is cleared because the delimiter requirement may no
            // longer apply to the new file type.
            FormValidation.ClearInvalidControlMessage(ddlDelimitor);

            var filetype = (JobFileTypes)ddlFileType.SelectedValue;
            var delimitedFileType = new JobFileTypes().GetDelimitedType().FileType;
            // Only the delimited file type uses the delimiter list; for other types the combo is
            // disabled but keeps its current selection.
            if (filetype.FileType != delimitedFileType)
            {
                ddlDelimitor.IsEnabled = false;
            }
            else
            {
                ddlDelimitor.IsEnabled = true;
                // Resetting to -1 forces a fresh choice and raises ddlDelimitor_SelectionChanged
                // with no selection, which clears and disables the custom delimiter box.
                ddlDelimitor.SelectedIndex = -1;
            }
        }

        private void ddlDelimitor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            FormValidation.ClearInvalidControlMessage(txtOtherDelimitor);

            var delimitorSelected = (JobFileTypeDelimitors)ddlDelimitor.SelectedValue;
            if (delimitorSelected != null)
            {
                var otherDelimitor = new JobFileTypeDelimitors().GetOtherDelimitor().Delimitor;
                // The text box is usable only when the chosen delimiter is the "other" entry; any
                // other choice empties it.
                txtOtherDelimitor.IsEnabled = delimitorSelected.Delimitor == otherDelimitor;
                if (!txtOtherDelimitor.IsEnabled)
                {
                    txtOtherDelimitor.Text = null;
                    txtOtherDelimitor.IsEnabled = false;
                }
            }
            else
            {
                // No selection, as after the reset in ddlFileType_SelectionChanged, also empties
                // and disables the box.
                txtOtherDelimitor.Text = null;
                txtOtherDelimitor.IsEnabled = false;
            }
        }

        private void btnJobNameSave_Click(object sender, RoutedEventArgs e)
        {
            // Every check below runs even after one fails, so all invalid controls show their
            // messages in one click.
            bool formIsValid = true;

            // job name required/unique
            var jobNameValid = new Required().Validate(txtJobName.Text, System.Globalization.CultureInfo.CurrentCulture);
            if (!jobNameValid.IsValid)
            {
                formIsValid = false;
                FormValidation.ShowInvalidControlMessage(txtJobName, jobNameValid.ErrorContent);
            }
            else
            {
                // Uniqueness is checked only for jobs without a positive ID, so an edited job can
                // keep its own name.
                if (batchJob.ID == null || batchJob.ID < 1)
                {
                    var nameIsUnique = batchJob.JobNameUnique();
                    if (!nameIsUnique)
                    {
                        formIsValid = false;
                        var customError = new ValidationResult(false, "Name is not unique");
                        FormValidation.ShowInvalidControlMessage(txtJobName, customError.ErrorContent);
                    }
                }
            }

            // file location
            if (batchJob.ID == null || batchJob.ID < 1)
            {
                // New jobs call IsValid with true and saved jobs with false; the result only feeds
                // formIsValid here.
                if (!fileFolderBrowser.IsValid(true))
                {
                    formIsValid = false;
                };
            }
            else
            {
                if (!fileFolderBrowser.IsValid(false))
                {
                    formIsValid = false;
                }
            }

            //file type
            if (ddlFileType.SelectedIndex == -1)
            {
                // Reached only when nothing is selected, so this validation yields the
                // required-field message for the file type.
                var fileTypeValid = new Required().Validate(ddlFileType.SelectedValue, System.Globalization.CultureInfo.CurrentCulture);
                if (!fileTypeValid.IsValid)
                {
                    formIsValid = false;
                    FormValidation.ShowInvalidControlMessage(ddlFileType, fileTypeValid.ErrorContent);
                }
            }

            // Delimitor
            if (ddlFileType.SelectedIndex == 0)
            {
                // Index 0 of the file type list is treated as the delimited type, so the list
                // order matters; the delimiter ID is written to the job only when this check
                // passes.
                var delimitedValid = new Required().Validate(ddlDelimitor.SelectedValue, System.Globalization.CultureInfo.CurrentCulture);
                if (!delimitedValid.IsValid)
                {
                    formIsValid = false;
                    FormValidation.ShowInvalidControlMessage(ddlDelimitor, delimitedValid.ErrorContent);
                }
                else
                {
                    JobFileTypeDelimitors delimitorItem = (JobFileTypeDelimitors)ddlDelimitor.SelectedItem;
                    batchJob.FileDelimitorID = delimitorItem.ID;
                }
            }
            else
            {
                FormValidation.ClearInvalidControlMessage(ddlDelimitor);
            }

            // other delimitor
            if (ddlDelimitor.SelectedIndex == 3)
            {
                // Index 3 of the delimiter list is treated as the "other" entry, which requires
                // text in the custom delimiter box.
                var otherValid = new Required().Validate(txtOtherDelimitor.Text, System.Globalization.CultureInfo.CurrentCulture);
                if (!otherValid.IsValid)
                {
                    formIsValid = false;
                    FormValidation.ShowInvalidControlMessage(txtOtherDelimitor, otherValid.ErrorContent);
                }
            }
            else
            {
                FormValidation.ClearInvalidControlMessage(txtOtherDelimitor);
            }

            if (formIsValid)
            {
                // Only a new job gets its creator and creation time, stored as a culture-dependent
                // string from DateTime.Now.ToString(); an edited job keeps both.
                if (batchJob.ID == null)
                {
                    batchJob.CreatedBy = AppSettings.WindowsUserName;
                    batchJob.CreatedDTG = DateTime.Now.ToString();
                }
                // Flags are stored in the formats the constructor reads: RunInOrder as "True" or
                // "False" and HasHeaders as 1 or 0. The job is only updated in memory here and
                // then passed on by MoveNextStep.
                batchJob.RunInOrder = ckbProcessInOrder.IsChecked == true ? "True" : "False";
                batchJob.HasHeaders = ckbHadHeaders.IsChecked == true ? 1 : 0;
                batchJob.FilePathLocation = fileFolderBrowser.GetControlValue(true);
                JobFileTypes selectedType = (JobFileTypes)ddlFileType.SelectedValue;
                batchJob.FileTypeID = selectedType.ID;


                MoveNextStep();
            }
        }

        /// <summary>
        /// Excel jobs go to ImportPreview, fixed-width jobs to FlatFileDefinition, and all other
        /// jobs to ImportPreview. Excel is tested first, so the delimiter selection is not read for
        /// Excel files.
        /// </summary>
        private void MoveNextStep()
        {
            var fileTypeSelected = (JobFileTypes)ddlFileType.SelectedItem;
            var delimitorSelected = (JobFileTypeDelimitors)ddlDelimitor.SelectedItem;

            if(fileTypeSelected.ID == new JobFileTypes().GetExcelType().ID)
            {
                new NavigateTo(Application.Current.MainWindow).Page(this, new ImportPreview(batchJob, false));
            }
            else if (delimitorSelected.ID == new JobFileTypeDelimitors().GetFixedWidthDelimitor().ID)
            {
                new NavigateTo(Application.Current.MainWindow).Page(this, new FlatFileDefinition(batchJob));
            }
            else
            {
                new NavigateTo(Application.Current.MainWindow).Page(this, new ImportPreview(batchJob, false));
            }
        }

        private void ckbHadHeaders_Unchecked(object sender, RoutedEventArgs e)
        {
            // Warns only for a saved job that had headers when loaded; new jobs and jobs loaded
            // without headers uncheck silently.
            if (batchJob.ID != null && _hadHeaders)
            {
                var msgStr = "Fields mapped by column headers will need to be remapped for valid request data.";
                var msgTitle = "Job Mapped to Field Headers";
                var msgButtons = MessageBoxButton.OKCancel;
                var msgResult = System.Windows.MessageBox.Show(msgStr, msgTitle, msgButtons);
                // Cancel puts the check back and OK leaves it cleared. Re-checking raises Checked,
                // not Unchecked, so the warning does not repeat.
                ckbHadHeaders.IsChecked = msgResult == MessageBoxResult.Cancel;
            }
        }

        /// <summary>
        /// These static fields are set once, when the class is first used, from the main window at
        /// that moment; the cast requires it to be a MainWindow, and all instances share the
        /// references.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        private static MessagePassThrough MessagePass = mainWin.MsgPass;
    }
}
