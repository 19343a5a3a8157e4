/*
 * A WPF page that lets a user pick a saved batch job from a combo box, shows that job's import
 * file and export settings as read back from the SQLite database, and runs, modifies or deletes
 * it. The selection handler stores the job's ID in BatchJobID, which the execute and view-mapping
 * handlers read, while modify and delete read the combo's selected item instead. Executing builds
 * an ExecutionDetails, sizes each progress step, then on a worker task generates and sends XML
 * requests, optionally converts and exports the responses, and sends notification emails. Progress
 * goes to the main window's shared progress bar, whose callback shows a success or error modal,
 * and failures are logged and trigger a failure email.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Configuration.Mappings;
using ELDALIA.CYTARIX.Batch.Configuration.NewJob;
using ELDALIA.CYTARIX.Batch.CustomControls;
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Helpers;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using ELDALIA.CYTARIX.Batch.Sqlite;

namespace ELDALIA.CYTARIX.Batch.Configuration.ExeModJob
{
    /// <summary>
    /// Interaction logic for SelectJob.xaml
    /// </summary>
    public partial class SelectJob : Page
    {
        /// <summary>
        /// These static fields are read from the main window the first time the class is used, so
        /// that window must already be Application.Current.MainWindow before any SelectJob is
        /// created; every instance shares the same controls.
        /// </summary>
        private static MainWindow mainWin = (MainWindow)Application.Current.MainWindow;
        private static ucSpinner Spinner = mainWin.Spinner;
        private static Modal Modal = mainWin.Modal;
        private static MessagePassThrough MessagePass = mainWin.MsgPass;
        private static Progressbar ProgressBarCtrl = mainWin.progressBar;

        /// <summary>
        /// Stays 0 until a job is selected; execute and the view-mapping buttons build their job
        /// from this value, not from the combo item.
        /// </summary>
        private int BatchJobID { get; set; }
        public SelectJob()
        {
            InitializeComponent();
            cboxJobs.ItemsSource<Jobs>(true);
        }


        private void cboxJobs_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Jobs selectedJob = (Jobs)cboxJobs.SelectedItem;

            // A null selection happens when the list is reloaded or when the selection is cleared
            // further down; this branch leaves the page with nothing to act on.
            if (selectedJob == null)
            {
                details.Visibility = Visibility.Collapsed;
                btnExecute.IsEnabled = false;
                btnModify.IsEnabled = false;
                btnDelete.IsEnabled = false;
                return;
            }
            BatchJobID = selectedJob.ID;

            // Reload database to ensure deleted items are not shown.
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                // The row is read again by ID so that a job deleted since the list loaded is not
                // shown from the stale combo item. With no row the read gives an empty Jobs (ID
                // 0), and the selection is cleared, which hides the details above.
                selectedJob = db.ExecuteQuerySingleResult<Jobs>($"SELECT * FROM Jobs WHERE ID={BatchJobID}");
            }
            if (selectedJob.ID == 0)
            {
                cboxJobs.SelectedIndex = -1;
                return;
            }

            var selectedJobFile = new JobFiles();
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                selectedJobFile = db.ExecuteQuerySingleResult<JobFiles>($"SELECT * FROM JobFiles WHERE JobID={BatchJobID}");
            }

            var selectedJobExports = new JobExports();
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                selectedJobExports =  db.ExecuteQuerySingleResult<JobExports>($"SELECT * FROM JobExports WHERE JobID={BatchJobID}");
            }
            //File Parsing 
            lblCreatedBy.Content = selectedJob.CreatedBy;
            lblCreatedOn.Content = selectedJob.CreatedDTG;
            // A job that was never modified has no LastModifiedBy or LastModifiedDTG, so "N/A" is
            // shown instead of a blank label.
            lblModifiedBy.Content = selectedJob.LastModifiedBy.IsNotNullorEmpty() ? selectedJob.LastModifiedBy : "N/A" ;
            lblModifiedOn.Content = selectedJob.LastModifiedDTG.IsNotNullorEmpty()? selectedJob.LastModifiedDTG : "N/A";


            // The import schema shown is taken from the first mapping row that belongs to this
            // job.
            var mappedNode = new JobMappings().GetList().Where(x => x.JobID == BatchJobID).FirstOrDefault();

            lblImportSchema.Content = new CytarixXmlSchemas().GetItemByID(mappedNode.SchemaID).SchemaName;
            lblInOrder.Content = selectedJob.RunInOrder;
            // The flag is stored as an integer, so only the value 1 shows "True" and any other
            // value shows "False".
            lblHasHeader.Content = selectedJobFile.HasColumnHeaders == 1 ? "True" : "False";
            lblFilePath.Content = selectedJobFile.FilePath;
            lblFileType.Content = selectedJobFile.FileType;
            // Excel files have no delimiter, so the delimiter rows are hidden; other files show
            // them again after an earlier job hid them.
            if(selectedJobFile.FileTypeID==new JobFileTypes().GetExcelType().ID) {
                lblDelimitor.Visibility = Visibility.Collapsed;
                lblOther.Visibility= Visibility.Collapsed;
                lblDelimitorTitle.Visibility = Visibility.Collapsed;
                lblOtherTitle.Visibility = Visibility.Collapsed;
            }
            else
            {
                lblDelimitor.Visibility = Visibility.Visible;
                lblDelimitorTitle.Visibility = Visibility.Visible;
                lblDelimitor.Content = selectedJobFile.FileDelimitor;
                // Only the "other" delimiter has free text, so its extra row is shown just for
                // that choice and hidden for every standard delimiter.
                if(selectedJobFile.FileDelimitorID==new JobFileTypeDelimitors().GetOtherDelimitor().ID)                {
                    lblOther.Visibility = Visibility.Visible;
                    lblOtherTitle.Visibility = Visibility.Visible;
                    lblOther.Content = selectedJobFile.OtherDelimitor;
                }
                else
                {
                    lblOther.Visibility= Visibility.Collapsed ;
                    lblOtherTitle.Visibility= Visibility.Collapsed ;
                }
            }

            //Exports
            lblExportSchema.Content = new CytarixXmlSchemas().GetItemByID(selectedJobExports.SchemaID).SchemaName;
            lblExportHasHeaders.Content = selectedJobExports.HasColumnHeaders;
            lblDTG.Content = selectedJobExports.AppendDateTime;
            lblExportPath.Content = selectedJobExports.FilePath;
            lblExportFileName.Content = selectedJobExports.FileName;



            details.Visibility = Visibility.Visible;
            btnExecute.IsEnabled = true;
            btnModify.IsEnabled = true;
            btnDelete.IsEnabled = true;
        }



        /// <summary>
        /// Called without await, so the caller carries on at once; a send that reports not complete
        /// is only logged, never shown to the user.
        /// </summary>
        private async void SendFailureEmailAsync(ExecutionDetails executionDetails)
        {
            var email = new EmailClient();
            var emailStatus = await email.SendNotifcationsAsync(executionDetails);
            if (!emailStatus.Status.IsComplete)
            {
                Logger.Error("Send Failure Email Error:", emailStatus.Status.Exception);
            }
        }

        /// <summary>
        /// Runs through the progress bar with the final details; a failed run shows the message of
        /// the exception stored in its status.
        /// </summary>
        private void ProgressBarCallBack(ExecutionDetails executionDetails)
        {
            if (executionDetails.Status.IsComplete)
            {
                Modal.Show(Modals.Success("Batch Job Completed Successfully"));
            }
            else
            {
                Modal.Show(Modals.Error("Batch Job Failed: " + executionDetails.Status.Exception.Message));
            }
        }

        /// <summary>
        /// Returns the percentage each progress message adds. Fixed steps give 9 updates per
        /// record, XML export adds 3, CSV export adds 5 (3 + 2). Example: 5 inline updates with
        /// both exports on gives 5+3+3+3+3+3+2 = 22; with 10 records that is 220 updates, so each
        /// one adds 100/220 ≈ 0.45%. With zero records the long divisor is 0 and the double
        /// division yields Infinity.
        /// </summary>
        private double CalculatePerUpdatePercentage(BatchJob batchJob, int inlineUpdates)
        {

            int createDetailsRead = 3;
            int xmlRequestCreation = 3;
            int xmlRequestSending = 3;
            // These flags must equal "True" exactly, case included; any other text counts as off.
            int xmlResponsesCreation = (batchJob.JobExports.ExportXMls == "True") ? 3 : 0;
            int createExportList = (batchJob.JobExports.ExportCSV == "True") ? 3 : 0;
            int exportToCSV = (batchJob.JobExports.ExportCSV == "True") ? 2 : 0;


            long totalUpdates = inlineUpdates + createDetailsRead + xmlRequestCreation + xmlRequestSending + xmlResponsesCreation + createExportList + exportToCSV;

            long progressItemsCount = batchJob.GetRecordCounts();


            var totalOfAllItems = totalUpdates * progressItemsCount;

            return (double)100 / totalOfAllItems;
        }


        private async void btnExecute_Click(object sender, RoutedEventArgs e)
        {
            var executionDetails = new ExecutionDetails(BatchJobID);
            // Five inline updates are assumed per record when sizing each progress step.
            var percentPerProgressUpdate = CalculatePerUpdatePercentage(executionDetails.BatchJob, 5);
            executionDetails.StartedDTG = DateTime.Now;
            // Every progress message moves the bar forward by the same precomputed percentage.
            executionDetails.ProgressUpdater = new Action<string>(msg => { ProgressBarCtrl.ReportProgress(msg, percentPerProgressUpdate); });

            // The lambda captures the executionDetails variable itself, so the callback sees the
            // instance reassigned inside the worker task, not the one created above.
            ProgressBarCtrl.ShowProgressBar(() => { ProgressBarCallBack(executionDetails); });
            executionDetails.ProgressUpdater.Invoke("Batch Importing Started");



            Logger.Debug("Batch Processing Execution has Started");




       
            // The value returned from the task is never read; results reach the progress bar
            // callback only through the captured executionDetails variable.
            await Task.Run(async () => 
            {
                try
                {
                    Logger.Debug("Generating XML Request Documents");
                    executionDetails = XmlHelper.GenerateXmlRequests(executionDetails);
                    Logger.Debug($"{executionDetails.XmlRequests.Count} XML Request Documents Generated");

                    Logger.Debug("Sending XML Request Documents to CYTARIX for processing");
                    executionDetails = await XmlHelper.SendXmlRequestsAsync(executionDetails);
                    // When sending fails, the failure email is fired without being awaited and the
                    // run ends here, before the completion code below.
                    if (!executionDetails.Status.IsComplete)
                    {
                        executionDetails.CompletedDTG = DateTime.Now;
                        SendFailureEmailAsync(executionDetails);
                        ProgressBarCtrl.ReportProgress("Batch Job Failed", 100, true);
                        Logger.Error("Batch Processing Failure", executionDetails.Status.Exception);
                        return executionDetails;
                    }
                    else
                    {
                        Logger.Debug($"{executionDetails.ProcessedRecords.Count} XML Responses Received");                    

                        // Unlike ExportXMls and ExportCSV, this flag is lower-cased first, so
                        // "True" in any casing skips the conversion and both exports.
                        if (executionDetails.BatchJob.JobExports.ExportNotRequired.ToLower() != "true")
                        {
                            Logger.Debug("Converting XML responses into an Export Table");
                            executionDetails = XmlHelper.ConvertReponsesToExportTable(executionDetails);
                            Logger.Debug($"{executionDetails.ExportTable.Rows.Count} XML Responses Converted");

                            if (executionDetails.BatchJob.JobExports.ExportXMls == "True")
                            {
                                Logger.Debug("Exporting XML Documents");
                                var exportXmlResults = Exporter.ExportXmls(executionDetails);
                                // A failed export is logged but does not stop the run; the next
                                // export, the emails and the completion report still follow.
                                if (!exportXmlResults.Status.IsComplete)
                                {
                                    Logger.Error("Batch Processing Failure", exportXmlResults.Status.Exception);
                                }
                            }

                            if (executionDetails.BatchJob.JobExports.ExportCSV == "True")
                            {
                                Logger.Debug("Exporting CSV Document");
                                var exportCsvResults = Exporter.ExportToCsv(executionDetails);
                                if (!exportCsvResults.Status.IsComplete)
                                {
                                    Logger.Error("Batch Processing Failure", exportCsvResults.Status.Exception);
                                }
                            }
                        }

                        // Notifications are sent after any exports, whether those exports ran,
                        // were skipped or failed.
                        Logger.Debug("Sending Email Notifcations");
                        var email = new EmailClient();
                        var emailStatus = await email.SendNotifcationsAsync(executionDetails);
                        if (!emailStatus.Status.IsComplete)
                        {
                            Logger.Error("Batch Processing Failure", emailStatus.Status.Exception);
                        }
                    }
                    
                    executionDetails.CompletedDTG = DateTime.Now;
                    ProgressBarCtrl.ReportProgress("Batch Importing Completed", 100, true);

                    Logger.Debug("Batch Processing Execution Successfully Processed");
                    return executionDetails;
                }
                catch (Exception ex)
                {
                    executionDetails.CompletedDTG = DateTime.Now;
                    // In this failure path the bar is reported at 1 rather than 100.
                    ProgressBarCtrl.ReportProgress("Batch Importing Failed", 1, true);
                    Logger.Error("Batch Processing Failure", ex);
                    // The status is replaced with a failure that carries the caught exception, so
                    // the progress bar callback shows the error modal with its message and the
                    // failure email reports it.
                    executionDetails.Status = new ExecutionStatus { IsComplete = false, Exception = ex };
                    SendFailureEmailAsync(executionDetails);
                    return executionDetails;
                }
            });



        }

        private void btnModify_Click(object sender, RoutedEventArgs e)
        {
            // The job is loaded from the combo's current item and handed, fully loaded, to the
            // JobName page.
            var selectedJob = (Jobs)cboxJobs.SelectedItem;
            var job = new BatchJob().GetJob(selectedJob.ID);

            new NavigateTo(Application.Current.MainWindow).Page(this, new JobName(job));
        }

        private void btnViewImportMappings_Click(object sender, RoutedEventArgs e)
        {
            var job = new BatchJob().GetJob(BatchJobID);
            // The import mappings dialog opens on the schema of the job's first mapped node.
            var schemaID = job.MappedNodesWithValue[0].SchemaID;
            Modal.Show(Modals.Page(new ImportMappings(job, schemaID), "View Import Mappings"));
        }

        private void btnViewExportMappings_Click(object sender, RoutedEventArgs e)
        {
            var job = new BatchJob().GetJob(BatchJobID);
            var schemaID = job.MappedNodesWithValue[0].SchemaID;
            Modal.Show(Modals.Page(new ExportMappings(job), "View Export Mappings"));
        }

        private void btnDelete_Click(object sender, RoutedEventArgs e)
        {
            if (MessageBox.Show("This will delete the selected job and all configuration associated with the job.", "Delete Job", MessageBoxButton.OKCancel) == MessageBoxResult.OK)
            {
                var selectedJob = (Jobs)cboxJobs.SelectedItem;
                var job = new BatchJob().GetJob(selectedJob.ID);
                job.DeleteJob();

                // The count is taken before the list reloads, so more than one item means other
                // jobs remain: show a toast and refresh the combo. When the deleted job was the
                // last one, the page moves to the main menu with the deletion message instead.
                if (cboxJobs.Items.Count > 1)
                {
                    Modal.Show(Modals.SuccessToaster($"Job {selectedJob.Name} deleted."));
                    cboxJobs.ItemsSource<Jobs>(true);
                }
                else
                {
                    new NavigateTo(Application.Current.MainWindow).Page(this, new MainMenu($"Job {selectedJob.Name} deleted.", true));
                }
            }
        }
    }
}
