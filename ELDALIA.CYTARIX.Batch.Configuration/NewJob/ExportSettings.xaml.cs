/*
 * Implements the export step of the new-job wizard as a WPF page that edits the `JobExports` part
 * of the shared `BatchJob`. The page restores the saved schema, file name, header and append-date
 * choices from `batchJob.JobExports` through each control's Loaded handler, and the not-required
 * checkbox disables and clears those controls. Next validates the schema and file name, appends an
 * extension when none is given, writes the values back as "True"/"False" strings and moves to
 * `ExportMapping`. Back and Save navigate with the job as it stands, without copying the control
 * values into it.
 */
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using ELDALIA.CYTARIX.Batch.ValidationRules;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace ELDALIA.CYTARIX.Batch.Configuration.NewJob
{
    /// <summary>
    /// Interaction logic for ExportSettings.xaml
    /// </summary>
    public partial class ExportSettings : Page
    {
        /// <summary>
        /// These static fields are set once, when the type is first used, from the application's
        /// main window, and every instance of the page shares them; the main window must already
        /// exist and be a `MainWindow` by then.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)System.Windows.Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        private static MessagePassThrough MessagePass = mainWin.MsgPass;

        /// <summary>
        /// This is the wizard's job object, passed from page to page; this page changes only its
        /// `JobExports`.
        /// </summary>
        public BatchJob batchJob;

        /// <summary>
        /// The constructor fills this only when the job has no export file name yet, and then
        /// copies only the flag, email and path fields, not the schema, headers or append-date.
        /// </summary>
        public JobExports jobExport = new JobExports();

        public ExportSettings(BatchJob existingBatchJob)
        {
            InitializeComponent();
            batchJob = existingBatchJob;
            this.DataContext = batchJob;

            // `JobExports` is dereferenced here without a null check, so it must be non-null at
            // construction, although the Loaded handlers below do check it.
            if (batchJob.JobExports.FileName == null)
            {
                this.jobExport.ExportCSV = batchJob.JobExports.ExportCSV;
                this.jobExport.ExportLabels = batchJob.JobExports.ExportLabels;
                this.jobExport.ExportNotification = batchJob.JobExports.ExportNotification;
                this.jobExport.ExportNotRequired = batchJob.JobExports.ExportNotRequired;
                this.jobExport.ExportXMlGroupingColumn = batchJob.JobExports.ExportXMlGroupingColumn;
                this.jobExport.ExportXMls = batchJob.JobExports.ExportXMls;
                this.jobExport.NotificationEmails = batchJob.JobExports.NotificationEmails;
                this.jobExport.FilePath = batchJob.JobExports.FilePath;
            }

            // Fills the schema drop-down through the `ItemsSourceIsResponse` extension, with
            // `CytarixXmlSchemas` as the item type.
            ddlResponseType.ItemsSourceIsResponse<CytarixXmlSchemas>(true);
                                       
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            // Going back writes nothing from the controls, so choices made on this page since the
            // last Next are not kept on the job.
            new NavigateTo(System.Windows.Application.Current.MainWindow).Page(this, new ImportCompletedOptions(batchJob));
        }

        private void btnSave_Click(object sender, RoutedEventArgs e)
        {
            new NavigateTo(System.Windows.Application.Current.MainWindow).Page(this, new NewJob.Confirm(batchJob, false));
        }

        #region ResponseType/Export Label Stuff

        private void ddlResponseType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The index is -1 when the selection is cleared, for example by the not-required
            // checkbox, so the cast and the label update are skipped.
            if (ddlResponseType.SelectedIndex > -1)
            {
                var selectedItem = (CytarixXmlSchemas)ddlResponseType.SelectedItem;
                VersionDefinedFrom.Content = "XML Schema last updated " + selectedItem.GetLastUpdated();
            }
        }

        private void ckbExportNotRequired_Checked(object sender, RoutedEventArgs e)
        {
            ddlResponseType.IsEnabled = false;
            txtFileName.IsEnabled = false;
            ckbHasHeaders.IsEnabled = false;
            ckbAppendDTG.IsEnabled = false;

            // The label is cleared here because resetting `SelectedIndex` to -1 below makes the
            // SelectionChanged handler skip the label.
            VersionDefinedFrom.Content = string.Empty;
            ddlResponseType.SelectedIndex = -1;
            txtFileName.Text = string.Empty;
            ckbHasHeaders.IsChecked = false;
            ckbAppendDTG.IsChecked = false;

            // Validation messages are removed because the controls they point at are now disabled
            // and empty.
            ddlResponseType.ClearInvalidControlMessage();
            txtFileName.ClearInvalidControlMessage();
        }

        private void ckbExportNotRequired_Unchecked(object sender, RoutedEventArgs e)
        {
            // Only the enabled state comes back; the values cleared on Checked are not restored.
            ddlResponseType.IsEnabled = true;
            txtFileName.IsEnabled = true;
            ckbHasHeaders.IsEnabled = true;
            ckbAppendDTG.IsEnabled = true;
        }

        private void btnNext_Click(object sender, RoutedEventArgs e)
        {
            var isGood = true;

            // Both required checks always run, so errors on the schema and on the file name are
            // shown together rather than one at a time.
            var valReq = new ELDALIA.CYTARIX.Batch.ValidationRules.Required();

            // The drop-down is checked through its display `Text`, not `SelectedItem`; the cast of
            // `SelectedItem` further down relies on this check having passed.
            var ddlReqVal = valReq.Validate(ddlResponseType.Text, System.Globalization.CultureInfo.CurrentCulture);

            if (!ddlReqVal.IsValid)
            {
                isGood = false;
                ddlResponseType.ShowInvalidControlMessage(ddlReqVal.ErrorContent);
            }

            var txtReqVal = valReq.Validate(txtFileName.Text, System.Globalization.CultureInfo.CurrentCulture);

            if (!txtReqVal.IsValid)
            {
                isGood = false;
                txtFileName.ShowInvalidControlMessage(txtReqVal.ErrorContent);
            }

            // The extension is added to a name that passed its required check, even when another
            // field fails. A name like "report" becomes "report.csv"; CSV wins when both CSV and
            // XML are "true".
            if (txtReqVal.IsValid && string.IsNullOrWhiteSpace(System.IO.Path.GetExtension(txtFileName.Text)))
            {
                // `ToLower` makes the comparison case-insensitive, so a stored "True" or "TRUE"
                // matches as well.
                if(batchJob.JobExports.ExportCSV.ToLower() == "true")
                {
                    txtFileName.Text += ".csv";
                }
                else if(batchJob.JobExports.ExportXMls.ToLower() == "true")
                {
                    txtFileName.Text += ".xml";
                }
            }

            // The job is updated only when both fields passed their checks; otherwise the page
            // stays, keeping any extension just appended.
            if (isGood)
            {
                var selectedXmlSchema = (CytarixXmlSchemas)ddlResponseType.SelectedItem;

                // Flags are stored as the strings "True"/"False", and the Loaded handlers read
                // them back by comparing with "True".
                batchJob.JobExports.AppendDateTime = ckbAppendDTG.IsChecked == true ? "True" : "False";
                batchJob.JobExports.FileName = txtFileName.Text;
                batchJob.JobExports.HasColumnHeaders = ckbHasHeaders.IsChecked == true ? "True" : "False";
                batchJob.JobExports.SchemaID = selectedXmlSchema.ID;

                // `ExportMapping` receives the same `batchJob` instance, now carrying these export
                // settings.
                new ELDALIA.CYTARIX.Batch.Library.Nav.NavigateTo(System.Windows.Application.Current.MainWindow).Page(this, new ExportMapping(batchJob));
            }

        }

        private void ddlResponseType_Loaded(object sender, RoutedEventArgs e)
        {
            if(batchJob.JobExports != null)
            {
                var job = batchJob.JobExports;
                // The schema is looked up by its saved ID, and the loop then selects the
                // drop-down's own item with the same ID. Setting `SelectedItem` also raises
                // SelectionChanged, which fills in the version label.
                var cytarixXmlSchema = new CytarixXmlSchemas().GetItemByID(job.SchemaID);
                foreach (CytarixXmlSchemas item in ddlResponseType.Items)
                {
                    if (item.ID == cytarixXmlSchema.ID)
                    {
                        ddlResponseType.SelectedItem = item;
                    }
                }
            }
        }

        private void ckbHasHeaders_Loaded(object sender, RoutedEventArgs e)
        {
            if (batchJob.JobExports != null)
            {
                var job = batchJob.JobExports;
                // Saved values are restored only when export is required, and null counts as
                // required; with "True" the checkbox stays unchecked.
                if (job.ExportNotRequired == "False" || job.ExportNotRequired == null)
                {
                    ckbHasHeaders.IsChecked = job.HasColumnHeaders == "True";
                }
            }
        }

        private void ckbAppendDTG_Loaded(object sender, RoutedEventArgs e)
        {
            if (batchJob.JobExports != null)
            {
                var job = batchJob.JobExports;
                if (job.ExportNotRequired == "False" || job.ExportNotRequired == null)
                {
                    ckbAppendDTG.IsChecked = job.AppendDateTime == "True";
                }
            }
        }

        private void txtFileName_Loaded(object sender, RoutedEventArgs e)
        {
            if (batchJob.JobExports != null)
            {
                var job = batchJob.JobExports;
                if (job.ExportNotRequired == "False" || job.ExportNotRequired == null)
                {
                    // On a return visit the restored name already includes any extension Next
                    // appended, for example "report.csv".
                    txtFileName.Text = job.FileName;
                }
            }
        }
        #endregion
    }
}
