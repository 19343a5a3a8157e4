/*
 * Exercises the SQLite layer. The database file is created and seeded on first access. A job as
 * the wizard fills it is saved, edited, read back and deleted across all its child tables. An
 * export added on a later save keeps null node IDs. Sending stops when no API settings exist. The
 * constructor resets the database for each test, so every test begins with no database file.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Helpers;
using ELDALIA.CYTARIX.Batch.Sqlite;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace ELDALIA.CYTARIX.Batch.Tests
{
    public class DatabaseTests
    {
        /// <summary>
        /// xUnit runs this before every test, and FirstUseCreatesAndSeedsTheDatabase depends on the
        /// file being absent.
        /// </summary>
        public DatabaseTests() => TestEnvironment.FreshDatabase();

        [Fact]
        public void FirstUseCreatesAndSeedsTheDatabase()
        {
            Assert.False(File.Exists(AppSettings.SqliteDBPath));

            // This first query is what creates and seeds the file, as the next assertion shows.
            var delimitors = new JobFileTypeDelimitors().GetList().Select(d => d.Delimitor);

            Assert.True(File.Exists(AppSettings.SqliteDBPath));
            Assert.Equal(new[] { "COMMA", "PIPE", "TAB", "OTHER", "FIXED WIDTH" }, delimitors);
            Assert.Equal(new[] { "DELIMITED", "EXCEL" }, new JobFileTypes().GetList().Select(t => t.FileType));
            var nodes = new CytarixXmlSchemaDefinition().GetList();
            // The 37 seeded nodes include the two "~" custom-action nodes that CustomActionTests
            // registers plugins for.
            Assert.Equal(37, nodes.Count);
            Assert.Contains(nodes, n => n.SchemaID == 1 && n.XPath == "~ELDALIA.CYTARIX.Batch.CustomActions.CarrierCodeTranslation");
            Assert.Contains(nodes, n => n.SchemaID == 2 && n.XPath == "~ELDALIA.CYTARIX.Batch.CustomActions.CarrierLabel");
        }

        [Fact]
        public void JobAsTheWizardFillsItIsSavedEditedReadBackAndDeleted()
        {
            var folder = TestEnvironment.NewFolder();
            // The last argument selects the seeded fixed-width delimitor, so the column widths set
            // next are saved with the job.
            var job = TestEnvironment.NewJob("Orders", Path.Combine(folder, "orders.txt"), folder, TestEnvironment.ShipmentColumns, "FIXED WIDTH");
            job.FixedWidthColumnDefinitions = new List<FixedWidthColumnDefinition> { new FixedWidthColumnDefinition { Name = "CarrierCode", Width = 6 }, new FixedWidthColumnDefinition { Name = "Weight", Width = 4 } };

            var saved = TestEnvironment.SaveAndLoad(job);

            Assert.Equal("Orders", saved.JobName);
            Assert.Equal(1, saved.HasHeaders);
            Assert.Equal("FIXED WIDTH", saved.FileDelimitor);
            // The delimitor text is resolved to the ID of the seeded fixed-width row.
            Assert.Equal(new JobFileTypeDelimitors().GetFixedWidthDelimitor().ID, saved.FileDelimitorID);
            Assert.Equal(new[] { "CarrierCode:6", "Weight:4" }, saved.FixedWidthColumnDefinitions.Select(c => c.Name + ":" + c.Width));
            // JobFiles keeps only the file name, not its folder.
            Assert.Equal("orders.txt", new JobFiles().GetList().Single().FileName);
            // Nine mapped nodes and three export mappings are what NewJob fills. The edit below
            // removes one of each.
            Assert.Equal(9, saved.MappedNodesWithValue.Count);
            Assert.Equal("export.csv", saved.JobExports.FileName);
            Assert.Equal(3, saved.JobExportMappings.Count);

            saved.JobName = "Orders renamed";
            saved.RunInOrder = "True";
            saved.LastModifiedBy = "editor";
            saved.LastModifiedDTG = "12/15/2026 10:00:00";
            saved.FilePathLocation = Path.Combine(folder, "renamed.txt");
            // After this edit the counts change as follows: widths go from 2 to 3, mapped nodes
            // from 9 to 8, and export mappings from 3 to 2. The single SaveJob must persist
            // additions and removals in every child table.
            saved.FixedWidthColumnDefinitions.Add(new FixedWidthColumnDefinition { Name = "CompanyName", Width = 12 });
            saved.MappedNodesWithValue.RemoveAt(saved.MappedNodesWithValue.Count - 1);
            saved.JobExportMappings.RemoveAt(0);
            saved.SaveJob();

            var updated = new BatchJob().GetJob(saved.ID.Value);
            Assert.Equal("Orders renamed", updated.JobName);
            Assert.Equal("True", updated.RunInOrder);
            // CreatedBy keeps its value from the first save, while LastModifiedBy takes the edited
            // value.
            Assert.Equal("tester", updated.CreatedBy);
            Assert.Equal("editor", updated.LastModifiedBy);
            Assert.Equal("12/15/2026 10:00:00", updated.LastModifiedDTG);
            // The one JobFiles row is updated in place rather than a second row being added.
            Assert.Equal("renamed.txt", new JobFiles().GetList().Single().FileName);
            Assert.Equal(3, updated.FixedWidthColumnDefinitions.Count);
            Assert.Equal(8, updated.MappedNodesWithValue.Count);
            Assert.Equal(2, updated.JobExportMappings.Count);
            // An edit updates the existing export row and does not insert another.
            Assert.Single(new JobExports().GetList());

            // Deleting the job must remove its rows from all six tables checked below.
            updated.DeleteJob();

            Assert.Empty(new Jobs().GetList());
            Assert.Empty(new JobFiles().GetList());
            Assert.Empty(new JobFixedWidthColumns().GetList());
            Assert.Empty(new JobMappings().GetList());
            Assert.Empty(new JobExports().GetList());
            Assert.Empty(new JobExportMappings().GetList());
        }

        [Fact]
        public void ExportAddedOnEditIsSavedAndItsNullableNodeIDsReadBack()
        {
            var folder = TestEnvironment.NewFolder();
            var job = TestEnvironment.NewJob("No export yet", Path.Combine(folder, "orders.csv"), folder, TestEnvironment.ShipmentColumns);
            var export = job.JobExports;
            // The first save stores the job without any export row.
            job.JobExports = null;
            job.SaveJob();

            // Taking the ID from the only Jobs row makes the next SaveJob update that job instead
            // of inserting a new one.
            job.ID = new Jobs().GetList().Single().ID;
            job.JobExports = export;
            // A null node ID on one mapping checks that the nullable column saves and reads back
            // as null.
            job.JobExportMappings[2].XmlSchemaDefinitionID = null;
            job.SaveJob();

            var saved = new BatchJob().GetJob(job.ID.Value);
            Assert.Equal("export.csv", saved.JobExports.FileName);
            Assert.Null(saved.JobExportMappings[2].XmlSchemaDefinitionID);
            var mapping = saved.JobExportMappings[0];
            Assert.Equal(job.JobExportMappings[0].XmlSchemaDefinitionID, new JobExportMappings().GetItemByID(mapping.ID).XmlSchemaDefinitionID);
            var byID = new List<SQLiteParameter> { new SQLiteParameter("@ID", mapping.ID) };
            // The same non-null node ID is read back three ways: through GetJob, through
            // GetItemByID, and through a raw SELECT mapped by Database.ExecuteQuery.
            Assert.Equal(mapping.XmlSchemaDefinitionID, new Database(AppSettings.SqliteDBPath).ExecuteQuery<JobExportMappings>("SELECT * FROM JobExportMappings WHERE ID=@ID", byID).Single().XmlSchemaDefinitionID);
        }

        [Fact]
        public async Task SendingStopsWhenNoApiSettingsAreSaved()
        {
            var folder = TestEnvironment.NewFolder();
            var job = TestEnvironment.SaveAndLoad(TestEnvironment.NewJob("No API", Path.Combine(folder, "orders.csv"), folder, TestEnvironment.ShipmentColumns));
            // Uses one ready-made request and skips generation. The new database has no API
            // settings saved.
            var details = new ExecutionDetails(job.ID.Value) { XmlRequests = new List<string> { "<TelrinoShipRequest/>" } };

            details = await XmlHelper.SendXmlRequestsAsync(details);

            Assert.False(details.Status.IsComplete);
            Assert.Equal("API Settings are invalid", details.Status.Exception.Message);
            // ProcessedRecords stays null because sending stops before any request is made.
            Assert.Null(details.ProcessedRecords);
        }
    }
}
