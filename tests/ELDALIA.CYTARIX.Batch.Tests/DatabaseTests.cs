using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Helpers;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace ELDALIA.CYTARIX.Batch.Tests
{
    public class DatabaseTests
    {
        public DatabaseTests() => TestEnvironment.FreshDatabase();

        [Fact]
        public void FirstUseCreatesAndSeedsTheDatabase()
        {
            Assert.False(File.Exists(AppSettings.SqliteDBPath));

            var delimitors = new JobFileTypeDelimitors().GetList().Select(d => d.Delimitor);

            Assert.True(File.Exists(AppSettings.SqliteDBPath));
            Assert.Equal(new[] { "COMMA", "PIPE", "TAB", "OTHER", "FIXED WIDTH" }, delimitors);
            Assert.Equal(new[] { "DELIMITED", "EXCEL" }, new JobFileTypes().GetList().Select(t => t.FileType));
            var nodes = new CytarixXmlSchemaDefinition().GetList();
            Assert.Equal(37, nodes.Count);
            Assert.Contains(nodes, n => n.SchemaID == 1 && n.XPath == "~ELDALIA.CYTARIX.Batch.CustomActions.CarrierCodeTranslation");
            Assert.Contains(nodes, n => n.SchemaID == 2 && n.XPath == "~ELDALIA.CYTARIX.Batch.CustomActions.CarrierLabel");
        }

        [Fact]
        public void SavedJobIsCreatedUpdatedReadBackAndDeleted()
        {
            var folder = TestEnvironment.NewFolder();
            var job = TestEnvironment.SaveAndLoad(TestEnvironment.NewJob("Orders", Path.Combine(folder, "orders.csv"), folder, TestEnvironment.ShipmentColumns));

            Assert.Equal("Orders", job.JobName);
            Assert.Equal("orders.csv", new JobFiles().GetList().Single().FileName);
            Assert.Equal(9, job.MappedNodesWithValue.Count);
            Assert.Equal("export.csv", job.JobExports.FileName);
            Assert.Equal(3, job.JobExportMappings.Count);

            job.JobName = "Orders renamed";
            job.RunInOrder = "True";
            job.FilePathLocation = Path.Combine(folder, "renamed.csv");
            job.MappedNodesWithValue.RemoveAt(job.MappedNodesWithValue.Count - 1);
            job.JobExportMappings.RemoveAt(0);
            job.SaveJob();

            var updated = new BatchJob().GetJob(job.ID.Value);
            Assert.Equal("Orders renamed", updated.JobName);
            Assert.Equal("True", updated.RunInOrder);
            Assert.Equal("renamed.csv", new JobFiles().GetList().Single().FileName);
            Assert.Equal(8, updated.MappedNodesWithValue.Count);
            Assert.Equal(2, updated.JobExportMappings.Count);
            Assert.Single(new JobExports().GetList());

            updated.DeleteJob();

            Assert.Empty(new Jobs().GetList());
            Assert.Empty(new JobFiles().GetList());
            Assert.Empty(new JobMappings().GetList());
            Assert.Empty(new JobExports().GetList());
            Assert.Empty(new JobExportMappings().GetList());
        }

        [Fact]
        public void SendingStopsWhenNoApiSettingsAreSaved()
        {
            var folder = TestEnvironment.NewFolder();
            var job = TestEnvironment.SaveAndLoad(TestEnvironment.NewJob("No API", Path.Combine(folder, "orders.csv"), folder, TestEnvironment.ShipmentColumns));
            var details = new ExecutionDetails(job.ID.Value) { XmlRequests = new List<string> { "<TelrinoShipRequest/>" } };

            details = XmlHelper.SendXmlRequestsAsync(details).Result;

            Assert.False(details.Status.IsComplete);
            Assert.Equal("API Settings are invalid", details.Status.Exception.Message);
            Assert.Null(details.ProcessedRecords);
        }
    }
}
