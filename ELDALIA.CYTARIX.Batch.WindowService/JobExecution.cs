/*
 * Handles a watched job file once it appears. It checks that the path matches the job's stored
 * location, then waits for the job's turn on a one-slot semaphore. It moves the file into a
 * ProcessedFiles folder under a free name, then builds XML requests, sends them, converts the
 * responses to an export table and runs each export the job enables. The shared JobStatus flag
 * this run sets is cleared on each later exit, and the turn is released in finally.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Helpers;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading;

namespace ELDALIA.CYTARIX.Batch.WindowService
{
    /// <summary>
    /// One instance serves one watched job; Service sets JobID and the shared Status before the
    /// watcher that calls it is enabled.
    /// </summary>
    class JobExecution
    {
        private int jobID;
        public int JobID
        {
            get { return jobID; }
            set { jobID = value; }
        }

        public JobStatus Status { get; set; }

        /// <summary>
        /// Runs of this job take turns, so a file that arrives while the job is busy waits until
        /// the run before it has finished.
        /// </summary>
        private readonly SemaphoreSlim jobTurn = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Service calls this once at start to create one status entry and one watcher per returned
        /// record.
        /// </summary>
        public static List<JobFiles> GetAllJobFiles()
        {
            var jobFiles = new JobFiles();
            return jobFiles.GetList();
        }

        /// <summary>
        /// Called from the watcher's Created event; being async void, it hands control back to the
        /// event at its first incomplete await and the rest of the run continues later.
        /// </summary>
        public async void JobFileCreatedAsync(string filePath, CancellationToken cancelToken)
        {
            var job = new BatchJob().GetJob(jobID);

            Logger.Debug("Job file path " + job.FilePathLocation + ".");
            Logger.Debug("Batch Processing Execution has Started with " + filePath);

            // The string comparison is ordinal and case-sensitive, so any other path the watcher
            // reports ends here without moving the file.
            if (job.FilePathLocation != filePath)
            {
                return;
            }

            // Per-run state; each pipeline step below returns it and the result replaces the
            // local, so later steps read what earlier ones filled in.
            var executionDetails = new ExecutionDetails(jobID);
            executionDetails.CancelToken = cancelToken;

            await jobTurn.WaitAsync();
            try
            {
                // The file is moved once the job's turn has come, and a file that cannot be moved
                // yet ends in the catch below.
                executionDetails.BatchJob.FilePathLocation = CreateProcessPath(filePath);
                Logger.Debug("File moved to " + executionDetails.BatchJob.FilePathLocation + " for processing.");

                // This return comes before the running flag is touched, so the flag stays as
                // another run left it; finally still releases the turn.
                if (Status.IsJobRunning(JobID))
                {
                    Logger.Debug("Batch Processing is already executing for the " + executionDetails.BatchJob.JobName + " job");
                    Logger.Debug("Ending processing thread.");
                    return;
                }

                // This flag is what Service.Stop counts when deciding whether to keep waiting.
                Status.ReportProgress(JobID, true);
                executionDetails.StartedDTG = DateTime.Now;

                Logger.Debug("Generating XML Request Documents");
                executionDetails = XmlHelper.GenerateXmlRequests(executionDetails);
                Logger.Debug(executionDetails.XmlRequests.Count + " XML Request Documents Generated");

                Logger.Debug("Sending XML Request Documents to CYTARIX for processing");
                executionDetails = await XmlHelper.SendXmlRequestsAsync(executionDetails);

                // Each failure branch sends the failure email, clears the running flag itself and
                // ends the run.
                if (executionDetails.Status.IsComplete == false)
                {
                    executionDetails.CompletedDTG = DateTime.Now;
                    SendFailureEmailAsync(executionDetails);
                    Logger.Error("Batch Processing Failure", executionDetails.Status.Exception);
                    Status.ReportProgress(JobID, false);
                    return;
                }
                else
                {
                    Logger.Debug(executionDetails.ProcessedRecords.Count + " XML Responses Received");

                    Logger.Debug("Converting XML responses into an Export Table");
                    executionDetails = XmlHelper.ConvertReponsesToExportTable(executionDetails);

                    // A second failure check, after the conversion step, handled the same way as a
                    // send failure.
                    if (executionDetails.Status.IsComplete == false)
                    {
                        executionDetails.CompletedDTG = DateTime.Now;
                        SendFailureEmailAsync(executionDetails);
                        Logger.Error("Batch Processing Failure", executionDetails.Status.Exception);
                        Status.ReportProgress(JobID, false);
                        return;
                    }
                    else
                    {
                        Logger.Debug(executionDetails.ExportTable.Rows.Count + " XML Responses Successfully Converted");

                        // Export flags are strings compared exactly with "True", so a value such
                        // as "true" leaves the export off.
                        if (executionDetails.BatchJob.JobExports.ExportXMls == "True")
                        {
                            Logger.Debug("Exporting XML Documents");
                            // A failed export is only logged; the remaining exports still run and
                            // the run still ends as completed.
                            var result = Exporter.ExportXmls(executionDetails);
                            if (result.Status.IsComplete == false)
                            {
                                Logger.Error("Batch Processing Failure", result.Status.Exception);
                            }
                        }

                        if (executionDetails.BatchJob.JobExports.ExportCSV == "True")
                        {
                            Logger.Debug("Exporting CSV Document");
                            var result = Exporter.ExportToCsv(executionDetails);
                            if (result.Status.IsComplete == false)
                            {
                                Logger.Error("Batch Processing Failure", result.Status.Exception);
                            }
                        }

                        if (executionDetails.BatchJob.JobExports.ExportNotification == "True")
                        {
                            Logger.Debug("Sending Email Notifcations");
                            var emailClient = new EmailClient();
                            // This success notification uses the same email call as the failure
                            // path.
                            var result = await emailClient.SendNotifcationsAsync(executionDetails);
                            if (result.Status.IsComplete == false)
                            {
                                Logger.Error("Batch Processing Failure", result.Status.Exception);
                            }
                        }
                    }
                }

                // Reached after every enabled export, whatever their results.
                executionDetails.CompletedDTG = DateTime.Now;
                Logger.Debug("Batch Processing Execution Completed");
                Status.ReportProgress(JobID, false);
            }
            catch (Exception exp)
            {
                executionDetails.CompletedDTG = DateTime.Now;
                Logger.Error("Batch Processing Failure", exp);
                executionDetails.Status = new ExecutionStatus() { IsComplete = false, Exception = exp };
                SendFailureEmailAsync(executionDetails);
                Status.ReportProgress(JobID, false);
            }
            finally
            {
                // Releasing here lets the next queued file for this job proceed after early
                // returns and exceptions alike.
                jobTurn.Release();
            }
        }

        /// <summary>
        /// Moves the file into a ProcessedFiles folder beside it and returns the new path. When the
        /// name is taken, it adds or raises a __N suffix instead of overwriting.
        /// </summary>
        private static string CreateProcessPath(string filePath)
        {
            var processedDirectory = Directory.GetParent(filePath);
            var counter = 0;
            var newFilePath = Path.Combine(processedDirectory.FullName, "ProcessedFiles");
            var fileName = Path.GetFileName(filePath);
            var destinationFile = Path.Combine(newFilePath, fileName);

            if (!Directory.Exists(newFilePath))
            {
                Directory.CreateDirectory(newFilePath);
            }

            // Example: report.csv taken gives report__1.csv. If that is taken too, the suffix 1
            // raises counter to 1 and the next try is report__2.csv.
            while (File.Exists(destinationFile))
            {
                var nextFile = Path.GetFileNameWithoutExtension(destinationFile);
                var extension = Path.GetExtension(destinationFile);
                var match = Regex.Match(nextFile, @"__\d+$");

                if (match.Success)
                {
                    // Takes the trailing digits of a name already ending in __N; counter only ever
                    // grows, so the next try is never a lower number.
                    var numberMatch = Convert.ToInt32(Regex.Match(nextFile, @"\d+$").Value);
                    if (numberMatch > counter)
                    {
                        counter = numberMatch;
                    }
                    nextFile = Regex.Replace(nextFile, @"\d+$", (counter + 1).ToString());
                }
                else
                {
                    nextFile += "__1";
                }

                // Once counter reaches 999999, every file in the folder whose name starts with the
                // base name followed by __ is deleted before the next name is tried.
                if (counter >= 999999)
                {
                    var filesToDelete = Path.GetFileNameWithoutExtension(fileName) + "__*.*";
                    foreach (string file in Directory.EnumerateFiles(newFilePath, filesToDelete))
                    {
                        File.Delete(file);
                    }
                    nextFile += "__0";
                }
                destinationFile = Path.Combine(newFilePath, nextFile + extension);
            }

            // An exception here, such as the source still being open, propagates to the catch in
            // JobFileCreatedAsync.
            File.Move(filePath, destinationFile);
            return destinationFile;
        }

        /// <summary>
        /// Sends nothing unless notifications are enabled. Callers do not await it, so the run
        /// reports its end and releases its turn while the email may still be sending.
        /// </summary>
        private async void SendFailureEmailAsync(ExecutionDetails executionDetails)
        {
            if (executionDetails.BatchJob.JobExports.ExportNotification == "True")
            {
                var emailClient = new EmailClient();
                var result = await emailClient.SendNotifcationsAsync(executionDetails);
                if (result.Status.IsComplete == false)
                {
                    Logger.Error("Send Failure Email Error:", result.Status.Exception);
                }
            }
        }
    }
}
