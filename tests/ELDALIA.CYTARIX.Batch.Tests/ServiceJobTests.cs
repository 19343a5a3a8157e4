/*
 * Runs jobs end to end through the Windows service. Each job is saved, the service is started, a
 * file is dropped at the job's path, and the CSV export is read once it exists and is no longer
 * locked. Each test starts its own CYTARIX process. The tests cover delimited, fixed-width and
 * Excel input, numbering of archived files, a file dropped while a run is busy, one export row per
 * source row both in order and in parallel, and two jobs whose files arrive together.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Helpers;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using Xunit;

namespace ELDALIA.CYTARIX.Batch.Tests
{
    public class ServiceJobTests : IDisposable
    {
        readonly Process cytarix;
        readonly string folder = TestEnvironment.NewFolder();
        /// <summary>
        /// Both properties create their folder on every access, so the folder exists before any
        /// path inside it is used.
        /// </summary>
        string InputFolder => Directory.CreateDirectory(Path.Combine(folder, "in")).FullName;
        string ExportFolder => Directory.CreateDirectory(Path.Combine(folder, "out")).FullName;

        public ServiceJobTests()
        {
            TestEnvironment.FreshDatabase();
            cytarix = TestEnvironment.StartCytarix();
        }

        public void Dispose() => cytarix.Stop();

        /// <summary>
        /// Drops the file at the job's path while the service runs, and waits until the job's
        /// CSV export is written.
        /// </summary>
        static List<string[]> RunThroughService(BatchJob job, Action<string> writeFile)
        {
            // The job is saved before the service starts so that the service sees it.
            job.SaveJob();
            return TestEnvironment.WhileServiceRuns(() =>
            {
                TestEnvironment.DropFile(job.FilePathLocation, writeFile);
                return ReadExportWhenWritten(job);
            });
        }

        static List<string[]> ReadExportWhenWritten(BatchJob job)
        {
            var export = Path.Combine(job.JobExports.FilePath, job.JobExports.FileName);
            // The test waits first for the export to appear and then for it to be unlocked, so
            // that it does not read a file still being written.
            TestEnvironment.WaitFor(() => File.Exists(export));
            TestEnvironment.WaitFor(() => !new FileInfo(export).IsLocked());
            return TestEnvironment.ReadCsv(export);
        }

        /// <summary>
        /// The file is the header plus 30 rows with weights 1 to 30 and postcodes 10001 to 10030.
        /// All weights are nonzero, so every row should succeed.
        /// </summary>
        static string ThirtyShipmentsTo(string country) => TestEnvironment.ShipmentCsv.Split('\n')[0] + "\n" +
            string.Concat(Enumerable.Range(1, 30).Select(i => $"UPSG,{i},Co {i},{i} Main St,Town,ST,{10000 + i},{country}\n"));

        static void AssertShipmentExport(List<string[]> rows)
        {
            Assert.Equal(new[] { "SourceRowIndex", "ShipmentID", "WayBill", "Batch", "StatusCode", "StatusDescription" }, rows[0]);
            var byRow = rows.Skip(1).OrderBy(r => r[0]).ToList();
            Assert.Equal(new[] { "1", "2", "3" }, byRow.Select(r => r[0]));
            // Row 2 of the shared sample has weight 0, so it gets status 2 (placeholder) with its
            // reason after the last colon. Rows 1 and 3 succeed, each with a WB waybill and batch
            // B1.
            Assert.Equal(new[] { "1", "2", "1" }, byRow.Select(r => r[4]));
            Assert.Equal("Weight must be above 0", byRow[1][5].Split(':').Last().Trim());
            Assert.All(new[] { byRow[0], byRow[2] }, r => Assert.StartsWith("WB", r[2]));
            Assert.All(new[] { byRow[0], byRow[2] }, r => Assert.Equal("B1", r[3]));
        }

        [Fact]
        public void DelimitedFileRunsFromDropToExports()
        {
            var job = TestEnvironment.NewJob("Delimited", Path.Combine(InputFolder, "orders.csv"), ExportFolder, TestEnvironment.ShipmentColumns);

            var rows = RunThroughService(job, p => File.WriteAllText(p, TestEnvironment.ShipmentCsv));

            AssertShipmentExport(rows);
            // After the run, the source file has been moved into a ProcessedFiles subfolder next
            // to it.
            Assert.True(File.Exists(Path.Combine(InputFolder, "ProcessedFiles", "orders.csv")));
            Assert.False(File.Exists(job.FilePathLocation));
            var xmlFiles = Directory.GetFiles(ExportFolder, "*.xml").Select(Path.GetFileName).OrderBy(f => f);
            // One XML export is written for each receiver country in the sample.
            Assert.Equal(new[] { "export_DE.xml", "export_GB.xml", "export_US.xml" }, xmlFiles);
            var us = new XmlDocument();
            us.Load(Path.Combine(ExportFolder, "export_US.xml"));
            Assert.Equal("Springfield", us.SelectSingleNode("//TelrinoShipResponse/Receiver/City").InnerText);
        }

        [Fact]
        public void FixedWidthFileRunsFromDropToExports()
        {
            // Widths follow the order of the ShipmentColumns values, one per column.
            var widths = new[] { 6, 6, 12, 12, 12, 4, 10, 4 };
            var names = TestEnvironment.ShipmentColumns.Values.ToArray();
            var job = TestEnvironment.NewJob("Fixed", Path.Combine(InputFolder, "orders.txt"), ExportFolder, TestEnvironment.ShipmentColumns, "FIXED WIDTH");
            job.FixedWidthColumnDefinitions = names.Select((n, i) => new FixedWidthColumnDefinition { Name = n, Width = widths[i] }).ToList();
            // The quoted "Acme, Inc." is replaced with comma-free text because each line is split
            // on ','. Each field is padded or cut to its width, so "UPSG" in a width of 6 becomes
            // "UPSG  ".
            var lines = TestEnvironment.ShipmentCsv.Replace("\"Acme, Inc.\"", "Acme Inc.").Trim().Split('\n')
                .Select(l => string.Concat(l.Split(',').Select((f, i) => f.PadRight(widths[i]).Substring(0, widths[i]))));

            var rows = RunThroughService(job, p => File.WriteAllLines(p, lines));

            AssertShipmentExport(rows);
        }

        [Fact]
        public void ExcelFileRunsFromDropToExports()
        {
            var excel = new JobFileTypes().GetExcelType();
            var job = TestEnvironment.NewJob("Excel", Path.Combine(InputFolder, "orders.xlsx"), ExportFolder, TestEnvironment.ShipmentColumns);
            // An Excel job has no delimitor, so both the delimitor text and its ID are cleared.
            job.FileType = excel.FileType;
            job.FileTypeID = excel.ID;
            job.FileDelimitor = null;
            job.FileDelimitorID = 0;

            var rows = RunThroughService(job, p => File.Copy(Path.Combine(TestEnvironment.RepositoryRoot, "tests/data/orders.xlsx"), p));

            AssertShipmentExport(rows);
        }

        [Fact]
        public void ProcessedFilesAreNumberedWhenTheNameIsTaken()
        {
            var job = TestEnvironment.NewJob("Archive", Path.Combine(InputFolder, "orders.csv"), ExportFolder, TestEnvironment.ShipmentColumns);
            job.SaveJob();
            TestEnvironment.WhileServiceRuns(() =>
            {
                // Each drop meets a taken archive name, so the second drop is archived as
                // orders__1.csv and the third as orders__2.csv.
                foreach (var name in new[] { "orders.csv", "orders__1.csv", "orders__2.csv" })
                {
                    TestEnvironment.DropFile(job.FilePathLocation, p => File.WriteAllText(p, TestEnvironment.ShipmentCsv));
                    TestEnvironment.WaitFor(() => File.Exists(Path.Combine(InputFolder, "ProcessedFiles", name)));
                    // The loop waits until the source is gone so that the next drop arrives as a
                    // new file.
                    TestEnvironment.WaitFor(() => !File.Exists(job.FilePathLocation));
                }
            });
        }

        [Fact]
        public void FileDroppedWhileTheJobRunsIsProcessedAfterIt()
        {
            var job = TestEnvironment.NewJob("Busy", Path.Combine(InputFolder, "orders.csv"), ExportFolder, TestEnvironment.ShipmentColumns);
            job.SaveJob();
            var export = Path.Combine(ExportFolder, "export.csv");
            // Sends a POSIX signal with kill: STOP pauses the CYTARIX process and CONT resumes it.
            void Signal(string signal) => Process.Start("kill", $"-{signal} {cytarix.Id}").WaitForExit();

            TestEnvironment.WhileServiceRuns(() =>
            {
                // The stand-in is paused, so the first run waits for its answers.
                Signal("STOP");
                TestEnvironment.DropFile(job.FilePathLocation, p => File.WriteAllText(p, TestEnvironment.ShipmentCsv));
                // The service has taken the first file and its run is now waiting on the paused
                // process.
                TestEnvironment.WaitFor(() => !File.Exists(job.FilePathLocation));
                TestEnvironment.DropFile(job.FilePathLocation, p => File.WriteAllText(p, ThirtyShipmentsTo("US")));
                // The second file is dropped while the first run is blocked, and the pause gives
                // the service time to notice it before CYTARIX resumes.
                Thread.Sleep(1000);
                Signal("CONT");
                // A 31-line export, a header plus 30 rows, can only come from the second file, so
                // that file was processed after the first.
                TestEnvironment.WaitFor(() => File.Exists(export) && !new FileInfo(export).IsLocked() && File.ReadAllLines(export).Length == 31);
            });
        }

        [Theory]
        [InlineData("RunInOrder", "True")]
        [InlineData("Parallel", "False")]
        public void EachSourceRowGivesOneExportRow(string name, string runInOrder)
        {
            var job = TestEnvironment.NewJob(name, Path.Combine(InputFolder, "many.csv"), ExportFolder, TestEnvironment.ShipmentColumns);
            job.RunInOrder = runInOrder;

            var rows = RunThroughService(job, p => File.WriteAllText(p, ThirtyShipmentsTo("US")));

            // Each source row index from 1 to 30 appears exactly once, whether rows are sent in
            // order or in parallel.
            Assert.Equal(Enumerable.Range(1, 30).Select(i => i.ToString()), rows.Skip(1).Select(r => r[0]).OrderBy(int.Parse));
            Assert.All(rows.Skip(1), r => Assert.Equal("1", r[4]));
            // Thirty distinct shipment IDs show that no response was copied to more than one row.
            Assert.Equal(30, rows.Skip(1).Select(r => r[1]).Distinct().Count());
        }

        [Fact]
        public void JobsWhoseFilesAreDroppedTogetherExportOnlyTheirOwnRows()
        {
            var jobs = new[] { "US", "GB" }.Select(country =>
            {
                // Each job has its own input file and its own export subfolder. Its name is the
                // country, which is reused below as the rows' country.
                var job = TestEnvironment.NewJob(country, Path.Combine(InputFolder, country + ".csv"), Path.Combine(ExportFolder, country), TestEnvironment.ShipmentColumns);
                Directory.CreateDirectory(job.JobExports.FilePath);
                job.SaveJob();
                return job;
            }).ToList();

            var exports = TestEnvironment.WhileServiceRuns(() =>
            {
                foreach (var job in jobs)
                    TestEnvironment.DropFile(job.FilePathLocation, p => File.WriteAllText(p, ThirtyShipmentsTo(job.JobName)));
                return jobs.Select(ReadExportWhenWritten).ToList();
            });

            foreach (var (job, rows) in jobs.Zip(exports, (job, rows) => (job, rows)))
            {
                Assert.Equal(Enumerable.Range(1, 30).Select(i => i.ToString()), rows.Skip(1).Select(r => r[0]).OrderBy(int.Parse));
                // Each export folder holds only the XML for its own job's country.
                Assert.Equal(new[] { $"export_{job.JobName}.xml" }, Directory.GetFiles(job.JobExports.FilePath, "*.xml").Select(Path.GetFileName));
            }
        }
    }

    static class FileInfoExtensions
    {
        public static bool IsLocked(this FileInfo file)
        {
            // Opening the file with FileShare.None fails with an IOException while another handle
            // is open. A missing file throws FileNotFoundException, which is also an IOException,
            // so a missing file counts as locked too.
            try
            {
                using (file.Open(FileMode.Open, FileAccess.Read, FileShare.None)) return false;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
