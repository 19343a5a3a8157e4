/*
 * Shows a summary of a batch job's import and export settings and lets the user save the job, go
 * back, or open either set of mappings in a modal. The constructor fills labels from the job and
 * its JobExports, looks up both schema names by ID, and hides delimiter labels that do not apply.
 * Save stamps an existing job with the Windows user name and time, saves it, and returns to the
 * main menu with a success message. Back returns to whichever page the navFromExportMappings flag
 * names.
 */
using ELDALIA.CYTARIX.Batch.Configuration.Mappings;
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using System;
using System.Windows;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.Configuration.NewJob
{
    /// <summary>
    /// Interaction logic for Confirm.xaml
    /// </summary>
    public partial class Confirm : Page
    {
        public BatchJob batchJob;
        private bool NavFromExportMappings { get; }

        /// <summary>
        /// Set once, the first time the class is used, from the main window of that moment, and
        /// shared by every Confirm page.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        private static MessagePassThrough MessagePass = mainWin.MsgPass;

        public Confirm(BatchJob existingBatchJob, bool navFromExportMappings)
        {

            InitializeComponent();

            NavFromExportMappings = navFromExportMappings;

            batchJob = existingBatchJob;

            this.DataContext = batchJob;

            JobExports jobExports = batchJob.JobExports;

            // The import schema is the one the request nodes were mapped from.
            lblImportSchema.Content = new CytarixXmlSchemas().GetItemByID(batchJob.MappedNodesWithValue[0].SchemaID).SchemaName;

            lblInOrder.Content = batchJob.RunInOrder;

            // Only a value of exactly 1 shows "True"; 0 or any other value shows "False".
            lblHasHeader.Content = batchJob.HasHeaders == 1 ? "True" : "False";

            lblFilePath.Content = batchJob.FilePathLocation;

            lblFileType.Content = batchJob.FileType;

            // An Excel file has no delimiter, so both delimiter rows are hidden.
            if (batchJob.FileTypeID == new JobFileTypes().GetExcelType().ID)
            {
                lblDelimitor.Visibility = Visibility.Hidden;
                lblOther.Visibility = Visibility.Hidden;
                lblDelimitorTitle.Visibility = Visibility.Hidden;
                lblOtherTitle.Visibility = Visibility.Hidden;
            }
            else
            {
                lblDelimitor.Content = batchJob.FileDelimitor;
                // The custom delimiter row is shown only when the "Other" delimiter is chosen; for
                // a comma, say, that row is hidden.
                if (batchJob.FileDelimitorID == new JobFileTypeDelimitors().GetOtherDelimitor().ID)
                {
                    lblOther.Content = batchJob.OtherDelimitor;
                }
                else
                {
                    lblOther.Visibility = Visibility.Hidden;
                    lblOtherTitle.Visibility = Visibility.Hidden;
                }
            }

            lblExportSchema.Content = new CytarixXmlSchemas().GetItemByID(jobExports.SchemaID).SchemaName;

            lblExportHasHeaders.Content = jobExports.HasColumnHeaders;

            lblDTG.Content = jobExports.AppendDateTime;

            lblExportPath.Content = jobExports.FilePath;

            lblExportFileName.Content = jobExports.FileName;

            details.Visibility = Visibility.Visible;
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            // A job without an ID has not been saved yet, so it gets no modification stamp.
            if (batchJob.ID != null)
            {
                batchJob.LastModifiedBy = AppSettings.WindowsUserName;
                batchJob.LastModifiedDTG = DateTime.Now.ToString();
            }
            batchJob.SaveJob();

            // Navigation happens only after SaveJob returns, so the success message follows the
            // save.
            ReturnToMenu();
        }
        private void ReturnToMenu()
        {
            new NavigateTo(Application.Current.MainWindow).Page(this, new MainMenu("Job Saved Successfully.", true));
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            if (NavFromExportMappings)
            {
                new NavigateTo(Application.Current.MainWindow).Page(this, new ExportMapping(batchJob));
            }
            else
            {
                new NavigateTo(Application.Current.MainWindow).Page(this, new ImportCompletedOptions(batchJob));
            }
        }

        private void btnViewImportMappings_Click(object sender, RoutedEventArgs e)
        {
            // As in the constructor, the import schema comes from the first mapped node, so
            // MappedNodesWithValue must hold at least one entry.
            int schema = batchJob.MappedNodesWithValue[0].SchemaID;
            Modal.Show(CustomControls.Modals.Page(new ImportMappings(batchJob, schema), "View Import Mappings"));
        }

        private void btnViewExportMappings_Click(object sender, RoutedEventArgs e)
        {
            // Unlike the import view, the export view needs no schema ID and builds its rows from
            // the job alone.
            Modal.Show(CustomControls.Modals.Page(new ExportMappings(batchJob), "View Export Mappings"));
        }
    }
}
