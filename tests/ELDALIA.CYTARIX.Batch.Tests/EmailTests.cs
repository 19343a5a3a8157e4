/*
 * Runs jobs against the CYTARIX process and a Python SMTP server, which writes each message it
 * receives as a .txt file in the mail folder. The tests check status notices, the
 * consecutive-failure limit, placeholder rows and the status codes given when the service refuses
 * a request or cannot be reached. The constructor resets the database, starts both servers, and
 * saves the SMTP settings into SmtpSettings row 1. Tests that run through the service use
 * DropThroughService. The others call generation and sending directly through Send and read the
 * results.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Xunit;

namespace ELDALIA.CYTARIX.Batch.Tests
{
    /// <summary>
    /// Notices and failure paths of a run, with the CYTARIX stand-in and a real SMTP server.
    /// </summary>
    public class EmailTests : IDisposable
    {
        /// <summary>
        /// The SMTP server receives these credentials as arguments and the saved settings get the
        /// same ones, so the login succeeds. TestMessageIsSentOnlyWithTheRightPassword changes only
        /// the saved password so that the login fails.
        /// </summary>
        const string SmtpUser = "mailer";
        const string SmtpPassword = "s3cret";
        readonly Process cytarix;
        readonly Process smtp;
        readonly string folder = TestEnvironment.NewFolder();
        string MailFolder => Path.Combine(folder, "mail");

        public EmailTests()
        {
            TestEnvironment.FreshDatabase();
            cytarix = TestEnvironment.StartCytarix();
            var port = TestEnvironment.FreePort();
            // The server gets its port, login and mail folder as arguments and OPENSSL_CONF
            // pointing at a config file in the repository. Standard output is redirected so the
            // next line can read from it.
            smtp = TestEnvironment.StartPython("tests/smtp/smtp_server.py", $"{port} {SmtpUser} {SmtpPassword} \"{MailFolder}\"",
                info => { info.EnvironmentVariables["OPENSSL_CONF"] = Path.Combine(TestEnvironment.RepositoryRoot, "tests/smtp/openssl.cnf"); info.RedirectStandardOutput = true; });
            // Blocks until the server prints its first line, so that no mail is sent before that
            // point.
            smtp.StandardOutput.ReadLine();
            // Updates the seeded settings row 1 in place, because that is the row EmailClient and
            // the notices use.
            var settings = new SmtpSettings().GetItemByID(1);
            settings.Server = "localhost";
            settings.Port = port.ToString();
            settings.User = SmtpUser;
            settings.Pass = SmtpPassword;
            settings.SendFromEmail = "batch@example.test";
            settings.UpdateItem();
        }

        public void Dispose()
        {
            cytarix.Stop();
            smtp.Stop();
        }

        string[] WaitForMail(int count = 1)
        {
            // Polls until at least count message files exist. Callers use Single() to assert that
            // exactly one arrived.
            TestEnvironment.WaitFor(() => Directory.GetFiles(MailFolder, "*.txt").Length >= count);
            return Directory.GetFiles(MailFolder, "*.txt").Select(File.ReadAllText).ToArray();
        }

        /// <summary>
        /// The file holds the CSV header plus the given rows. Notification is on for two addresses
        /// separated by ";".
        /// </summary>
        BatchJob SavedJob(string csvBody, string runInOrder = "False")
        {
            var job = TestEnvironment.NewJob("Mail job", Path.Combine(folder, "orders.csv"), folder, TestEnvironment.ShipmentColumns);
            job.RunInOrder = runInOrder;
            job.JobExports.ExportNotification = "True";
            job.JobExports.NotificationEmails = "ops@example.test;audit@example.test";
            File.WriteAllText(job.FilePathLocation, TestEnvironment.ShipmentCsv.Split('\n')[0] + "\n" + csvBody);
            return TestEnvironment.SaveAndLoad(job);
        }

        /// <summary>
        /// Generates and sends directly without the service, blocking on the task's Result.
        /// </summary>
        static ExecutionDetails Send(BatchJob job) =>
            XmlHelper.SendXmlRequestsAsync(XmlHelper.GenerateXmlRequests(new ExecutionDetails(job.ID.Value))).Result;

        /// <summary>
        /// A weight of 0 is rejected with "Weight must be above 0", and any other weight succeeds.
        /// </summary>
        static string Row(int weight) => $"UPSG,{weight},Co,1 Main St,Town,ST,12345,US\n";

        /// <summary>
        /// Drops the job's file again while the service runs, and stops the service once the mail
        /// is in.
        /// </summary>
        string DropThroughService(BatchJob job)
        {
            var content = File.ReadAllText(job.FilePathLocation);
            // The file is removed first so that the service sees it arrive as a new drop once it
            // is running.
            File.Delete(job.FilePathLocation);
            return TestEnvironment.WhileServiceRuns(() =>
            {
                TestEnvironment.DropFile(job.FilePathLocation, p => File.WriteAllText(p, content));
                return WaitForMail().Single();
            });
        }

        [Fact]
        public void NoticeOfAMixedRunGoesToEachListedAddressWithItsCounts()
        {
            // Weights 2, 0 and 5 give two successes and one rejected row, and that rejected row
            // becomes the single placeholder counted below.
            var job = SavedJob(Row(2) + Row(0) + Row(5));

            var mail = DropThroughService(job);

            // The ";"-separated list appears in the To header joined by ", ".
            Assert.StartsWith("To: ops@example.test, audit@example.test\nSubject: CYTARIX Batch Job Status", mail);
            Assert.Contains("Job Name:</span> Mail job", mail);
            Assert.Contains("Status:</span> Complete", mail);
            Assert.Contains("Total Records (Successful/Failed):</span> 3", mail);
            Assert.Contains("Successful Records:</span> 2", mail);
            Assert.Contains("Failed Records:</span> 1", mail);
            Assert.Contains("Total PlaceHolders Requested:</span> 1", mail);
        }

        [Fact]
        public void FailedRunSendsTheFailureNotice()
        {
            // With a limit of 1, an in-order run stops at its first failed request.
            AppSettings.WriteAppSetting("MaximumConsecutiveRequestFails", "1");
            var job = SavedJob(Row(1) + Row(2) + Row(3), runInOrder: "True");
            // Stopping CYTARIX makes every request fail, so only the first of the three rows is
            // counted before the run stops.
            cytarix.Stop();

            var mail = DropThroughService(job);

            Assert.Contains("Status:</span> Failed", mail);
            Assert.Contains("Total Records (Successful/Failed):</span> 1", mail);
            Assert.Contains("Failed Records:</span> 1", mail);
        }

        [Fact]
        public void RunInOrderStopsOnceConsecutiveFailuresReachTheLimit()
        {
            AppSettings.WriteAppSetting("MaximumConsecutiveRequestFails", "2");

            // Weights alternating 0 and 1 never give two failures in a row, so all six records are
            // processed and the run completes.
            var separated = Send(SavedJob(Row(0) + Row(1) + Row(0) + Row(1) + Row(0) + Row(1), runInOrder: "True"));
            Assert.True(separated.Status.IsComplete);
            Assert.Equal(6, separated.ProcessedRecords.Count);

            // Removes the first job so that SavedJob's new job is the only one in the table.
            new BatchJob().GetJob(new Jobs().GetList().Single().ID).DeleteJob();
            // Rows 1 and 2 both fail, reaching the limit of 2, so the run stops after two records.
            var inARow = Send(SavedJob(Row(0) + Row(0) + Row(1) + Row(1), runInOrder: "True"));
            Assert.False(inARow.Status.IsComplete);
            Assert.Equal("2 consecutive requests have failed, processing was stopped", inARow.Status.Exception.Message);
            Assert.Equal(2, inARow.ProcessedRecords.Count);
        }

        [Fact]
        public void RejectedRowBecomesAPlaceholderRowAndRequestsALabelWhenConfigured()
        {
            var job = SavedJob(Row(0));

            var withoutLabel = XmlHelper.ConvertReponsesToExportTable(Send(job));
            // Without CreatePlaceholder, a rejected row gets StatusCode 2 and a description
            // prefixed by the placeholder text. Its placeholder holds the original request and is
            // not processed.
            Assert.Equal("2", withoutLabel.ExportTable.Rows[0]["StatusCode"]);
            Assert.Equal("PlaceHolder Label Requested:  Weight must be above 0", withoutLabel.ExportTable.Rows[0]["StatusDescription"]);
            Assert.Equal(withoutLabel.XmlRequests[0], withoutLabel.PlaceHolders.Single().PlaceHolderXmlRequest);
            Assert.False(withoutLabel.PlaceHolders.Single().ProcessedSuccessfully);

            // With this setting on, a label request is sent for the placeholder and it succeeds.
            AppSettings.WriteAppSetting("CreatePlaceholder", "True");
            var withLabel = Send(job).PlaceHolders.Single();
            Assert.True(withLabel.ProcessedSuccessfully);
            Assert.Contains("<TelrinoLabelRequest>", withLabel.PlaceHolderXmlRequest);
            Assert.Contains("<TelrinoLabelResponse><Status><Code>1</Code>", withLabel.PlaceHolderXmlResponse);

            // The in-order path must also give StatusCode 2 for the rejected row.
            job.RunInOrder = "True";
            job.SaveJob();
            Assert.Equal("2", XmlHelper.ConvertReponsesToExportTable(Send(job)).ExportTable.Rows[0]["StatusCode"]);
        }

        [Fact]
        public void RefusedOrUnreachableServiceGivesStatusCodeZeroWithTheReason()
        {
            var job = SavedJob(Row(1));
            var settings = AppSettings.TenantApiSettings;
            // A wrong API key makes the service refuse the request. The result is StatusCode 0
            // with the HTTP status name in the description.
            settings.ApiKey = "wrong";
            settings.UpdateItem();

            var refused = XmlHelper.ConvertReponsesToExportTable(Send(job)).ExportTable.Rows[0];
            Assert.Equal("0", refused["StatusCode"]);
            Assert.Equal("Failure Status Code: Unauthorized", refused["StatusDescription"]);

            // With CYTARIX stopped, both the parallel and the in-order paths must give StatusCode
            // 0 with some reason.
            cytarix.Stop();
            foreach (var runInOrder in new[] { "False", "True" })
            {
                job.RunInOrder = runInOrder;
                job.SaveJob();
                var unreachable = XmlHelper.ConvertReponsesToExportTable(Send(job)).ExportTable.Rows[0];
                Assert.Equal("0", unreachable["StatusCode"]);
                Assert.NotEmpty((string)unreachable["StatusDescription"]);
            }
        }

        [Fact]
        public void TestMessageIsSentOnlyWithTheRightPassword()
        {
            // The test message is sent with the correct saved settings, and the mail folder shows
            // it was delivered.
            Assert.True(new EmailClient().SendTestMessage("admin@example.test"));
            Assert.Contains("The Email Server Settings are valid.", WaitForMail().Single());

            var settings = new SmtpSettings().GetItemByID(1);
            // Only the saved password changes, so the server rejects the login and SendTestMessage
            // returns false.
            settings.Pass = "wrong";
            settings.UpdateItem();
            Assert.False(new EmailClient().SendTestMessage("admin@example.test"));
        }
    }
}
