/*
 * Sends mail over SMTP using settings loaded once, when the client is constructed. SendTestMessage
 * sends synchronously and reports success as a bool. SendNotifcationsAsync first stamps the
 * completion time and returns early when notifications are off. Otherwise it adds recipients from
 * a comma- or semicolon-separated list, builds an HTML summary of the record counts and hands the
 * message to SmtpClient.SendAsync. The outcome of that send reaches only the static
 * SendCompletedCallback, which logs cancellation or errors against a token made from a recipient
 * address and the run's start time.
 */
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using System;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Text;
using System.Threading.Tasks;

namespace ELDALIA.CYTARIX.Batch.Library.Helpers
{
    public class EmailClient
    {
        #region Properties

        private SmtpSettings ClientSettings { get; }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="EmailClient"/> class.
        /// </summary>
        public EmailClient()
        {
            // Settings are read only here, so a change to the stored SMTP settings takes effect
            // only in a new EmailClient.
            ClientSettings = new SmtpSettings().GetItemByID(1);
        }

        #region Methods

        /// <summary>
        /// Sends the test message.
        /// </summary>
        /// <param name="testEmail">The test email.</param>
        /// <returns></returns>
        public bool SendTestMessage(string testEmail)
        {
            var IsSent = false;
            // Any exception is turned into a false result and then discarded, so the caller cannot
            // tell which failure occurred: a bad address, a port that is not a number, or an SMTP
            // error.
            try
            {
                //Email Server Settings
                MailMessage Mail = new MailMessage();
                SmtpClient SmtpServer = new SmtpClient(ClientSettings.Server);
                // The test address is passed as given, so an empty or malformed value throws here
                // and the method returns false.
                Mail.To.Add(testEmail);
                Mail.From = new MailAddress(ClientSettings.SendFromEmail);
                Mail.Subject = "Email Server Test";
                Mail.IsBodyHtml = true;

                StringBuilder sb = new StringBuilder();
                sb.AppendLine("<span style='font-weight:bold;'>The Email Server Settings are valid.");
                Mail.Body = sb.ToString();
                //Email Port
                SmtpServer.Port = Int32.Parse(ClientSettings.Port);
                // The port was parsed from the stored string on the line above; a non-numeric
                // value throws FormatException, which is caught as a failed send.
                SmtpServer.Credentials = new NetworkCredential(ClientSettings.User, ClientSettings.Pass);
                // SSL is always on, so the configured server and port must accept TLS.
                SmtpServer.EnableSsl = true;
                // Send blocks until the server accepts the message or throws, so IsSent becomes
                // true only after a successful handoff.
                SmtpServer.Send(Mail);
                IsSent = true;
            }
            catch
            {
                IsSent = false;
            }

            return IsSent;
        }

        /// <summary>
        /// Sends the notifcations asynchronous.
        /// </summary>
        /// <param name="executionDetails">The execution details.</param>
        /// <returns></returns>
        public async Task<ExecutionDetails> SendNotifcationsAsync(ExecutionDetails executionDetails)
        {
            try
            {
                // The completion time is stamped before the flag check, so it is set even when no
                // notification goes out.
                executionDetails.CompletedDTG = DateTime.Now;

                // Only the text "true", in any letter case, enables sending; any other value
                // returns early with Status untouched.
                if (executionDetails.BatchJob.JobExports.ExportNotification.ToLower() != "true")
                {
                    return executionDetails;
                }

                executionDetails.ProgressUpdater?.Invoke("Sending Email Notifications - Started");

                //Email Server Settings
                MailMessage mail = new MailMessage();
                SmtpClient SmtpServer = new SmtpClient(ClientSettings.Server);
                string recipientString = executionDetails.BatchJob.JobExports.NotificationEmails;
                var userToken = string.Empty;

                if (recipientString.Contains(","))
                {
                    foreach (var recipientRecord in recipientString.Split(','))
                    {
                        mail.To.Add(recipientRecord);
                        userToken = GetUserToken(recipientRecord, executionDetails);

                    }
                }
                else if (recipientString.Contains(";"))
                {
                    foreach (var recipientRecord in recipientString.Split(';'))
                    {
                        mail.To.Add(recipientRecord);
                        userToken = GetUserToken(recipientRecord, executionDetails);

                    }
                }
                else
                {
                    mail.To.Add(recipientString);
                    userToken = GetUserToken(recipientString, executionDetails);
                }

                mail.From = new MailAddress(ClientSettings.SendFromEmail);
                mail.Subject = "CYTARIX Batch Job Status";
                mail.IsBodyHtml = true;

                StringBuilder sb = new StringBuilder();

                var totalProcessed = 0;
                var totalSuccessful = 0;
                var totalFailed = 0;
                var placeHolders = 0;

                // With no record list, all four counts stay 0, which makes the reported status
                // Failed.
                if (executionDetails.ProcessedRecords != null)
                {
                    totalProcessed = executionDetails.ProcessedRecords.Count;
                    totalSuccessful = executionDetails.ProcessedRecords.Where(x => x.ProcessedSuccessfully).Count();
                    totalFailed = executionDetails.ProcessedRecords.Where(x => !x.ProcessedSuccessfully).Count();
                    placeHolders = executionDetails.ProcessedRecords.Where(x => x.PlaceHolderRequested).Count();
                }

                // Status is "Failed" when no records were processed or the run was stopped; a run
                // where every record failed still reports "Complete".
                string status = totalProcessed > 0 && executionDetails.Status.IsComplete ? "Complete" : "Failed";

                sb.AppendLine($"<span style='font-weight:bold;'>Job Name:</span> {executionDetails.BatchJob.JobName}<br/>");
                sb.AppendLine($"<br/>");
                sb.AppendLine($"<span style='font-weight:bold;'>Status:</span> {status}<br/>");
                sb.AppendLine($"<br/>");
                // CompletedDTG comes from DateTime.Now and is already local, so ToLocalTime leaves
                // it unchanged; a start time of unspecified kind is treated as UTC and shifted.
                sb.AppendLine($"<span style='font-weight:bold;'>Time Started (local):</span> {executionDetails.StartedDTG.ToLocalTime()}<br/>");
                sb.AppendLine($"<span style='font-weight:bold;'>Time Stopped (local):</span> {executionDetails.CompletedDTG.ToLocalTime()}<br/>");
                sb.AppendLine($"<br/>");
                // The total counts every processed record, so Successful plus Failed always equals
                // it.
                sb.AppendLine($"<span style='font-weight:bold;'>Total Records (Successful/Failed):</span> {totalProcessed}<br/>");
                sb.AppendLine($"<span style='font-weight:bold;'>Successful Records:</span> {totalSuccessful}<br/>");
                sb.AppendLine($"<span style='font-weight:bold;'>Failed Records:</span> {totalFailed}<br/>");
                sb.AppendLine($"<span style='font-weight:bold;'>Total PlaceHolders Requested:</span> {placeHolders}<br/>");
                mail.Body = sb.ToString();

                //Email Port
                SmtpServer.Port = Int32.Parse(ClientSettings.Port);
                SmtpServer.Credentials = new NetworkCredential(ClientSettings.User, ClientSettings.Pass);
                SmtpServer.EnableSsl = true;
                // The handler is attached before sending; it is the only place where the result of
                // the asynchronous send is observed.
                SmtpServer.SendCompleted += SendCompletedCallback;

                // When cancellation is requested, no mail is queued, but the progress message is
                // still reported and the details are returned as success.
                if (!executionDetails.CancelToken.IsCancellationRequested)
                {
                    await Task.Run(() =>
                    {
                        // SendAsync only starts the send, so the await finishes before delivery,
                        // and SMTP errors never reach Status.
                        SmtpServer.SendAsync(mail, userToken);
                    });
                }

                executionDetails.ProgressUpdater?.Invoke("Sending Email Notifications");
                return executionDetails;
            }
            catch (Exception ex)
            {
                // Any failure replaces the whole status object, which drops the earlier state but
                // keeps the exception for the caller.
                executionDetails.Status = new ExecutionStatus() { IsComplete = false, Exception = ex };
                return executionDetails;
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Gets the user token.
        /// </summary>
        /// <param name="recipientEmail">The recipient email.</param>
        /// <param name="executionDetails">The execution details.</param>
        /// <returns></returns>
        private string GetUserToken(string recipientEmail, ExecutionDetails executionDetails)
        {
            //Create a user token for the callback to be able to identify the user/email sent for logging.
            return $"{recipientEmail}{executionDetails.StartedDTG.ToString("yyyyMMddHHmmssffff")}";
        }

        /// <summary>
        /// The on complete event callback
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void SendCompletedCallback(object sender, AsyncCompletedEventArgs e)
        {
            // Get the unique identifier for this asynchronous operation.
            String token = (string)e.UserState;

            // Cancellation and error are checked separately, so a single completion can log both.
            if (e.Cancelled)
            {
                Logger.Info($"Email {token} not sent due to user cancellation.");
            }
            if (e.Error != null)
            {
                Logger.Error($"Error in {token}.", e.Error);
            }
        }

        #endregion
    }
}
