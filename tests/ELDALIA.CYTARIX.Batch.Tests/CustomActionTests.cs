/*
 * Checks that the two custom-action plugins, whose schema nodes have XPaths starting with "~", run
 * during request generation and export only when a CustomActions row matches the node by name and
 * by action type. Each test gets a new database and its own CYTARIX process from the constructor,
 * and Dispose stops that process. LabelJob builds and saves a job whose CSV has one row with an
 * unknown carrier code. The first test then drives the full chain: generate, send, convert the
 * responses to the export table, and write the CSV. The second test shows that without a matching
 * row the plugin lookups return null and the raw column value goes into the request.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Helpers;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Xml;
using Xunit;

namespace ELDALIA.CYTARIX.Batch.Tests
{
    public class CustomActionTests : IDisposable
    {
        /// <summary>
        /// XPath of the import-side node seeded under schema 1. The same string serves as the
        /// CustomActions ActionName that the plugin lookup matches against.
        /// </summary>
        const string Translation = "~ELDALIA.CYTARIX.Batch.CustomActions.CarrierCodeTranslation";
        const string Label = "~ELDALIA.CYTARIX.Batch.CustomActions.CarrierLabel";
        /// <summary>
        /// xUnit makes a new instance for each test, so each test starts and stops its own CYTARIX
        /// process.
        /// </summary>
        readonly Process cytarix;
        /// <summary>
        /// This initializer runs for each test instance, so input and export files of different
        /// tests never share a folder.
        /// </summary>
        readonly string folder = TestEnvironment.NewFolder();

        public CustomActionTests()
        {
            // The database must be recreated before StartCytarix and before any plugin or settings
            // lookup reads it.
            TestEnvironment.FreshDatabase();
            cytarix = TestEnvironment.StartCytarix();
        }

        public void Dispose() => cytarix.Stop();

        /// <summary>
        /// A job that maps the translation node to the carrier-code column and exports the label
        /// node, over a file whose second row has a code the carrier table lacks.
        /// </summary>
        BatchJob LabelJob()
        {
            var job = TestEnvironment.NewJob("Labels", Path.Combine(folder, "orders.csv"), folder, TestEnvironment.ShipmentColumns);
            // Feeds the translation node from the CarrierCode column, so each row's code (for
            // example UPSG) reaches the plugin. The first test shows it comes out as Carrier UPS
            // with ServiceType Ground.
            job.MappedNodesWithValue.Add(new MappedXmlNodes { SchemaID = 1, CytarixXmlNodeID = TestEnvironment.NodeID(1, Translation), Value = "CarrierCode", IsFileImportData = "True" });
            // The export gets a Label column that takes its value from the label node of schema 2.
            job.JobExportMappings.Add(new JobExportMappings { FromXML = "True", ColumnName = "Label", XmlSchemaDefinitionID = TestEnvironment.NodeID(2, Label) });
            // Turns the row "FXGR,0" into "ZZZZ,4". The weight is now nonzero, so the row can fail
            // only because its carrier code is unknown, which gives the "Unknown carrier code
            // 'ZZZZ'" status checked later.
            File.WriteAllText(job.FilePathLocation, TestEnvironment.ShipmentCsv.Replace("FXGR,0", "ZZZZ,4"));
            // The job is returned as read back from the database, so its ID is set for Generate.
            return TestEnvironment.SaveAndLoad(job);
        }

        /// <summary>
        /// The plugin lookup needs both fields to match: ActionName equal to the node's XPath, and
        /// ActionType "Import" or "Export". NodeIsSkippedWithoutAMatchingCustomActionRow shows that
        /// a right name with the wrong type does not match.
        /// </summary>
        static void AddAction(string name, string type) =>
            new CustomActions { ActionName = name, ActionType = type, Purpose = "test", DLLFileName = "ELDALIA.CYTARIX.Batch.CustomActions.dll" }.InsertItem();

        /// <summary>
        /// Produces one XML request per source row in XmlRequests, and the plugins run inside this
        /// step.
        /// </summary>
        static ExecutionDetails Generate(BatchJob job) => XmlHelper.GenerateXmlRequests(new ExecutionDetails(job.ID.Value));

        [Fact]
        public async Task TranslationAndLabelPluginsRunInsideAJob()
        {
            AddAction(Translation, "Import");
            AddAction(Label, "Export");
            var details = Generate(LabelJob());

            var request = new XmlDocument();
            request.LoadXml(details.XmlRequests[0]);
            // In the first row's request, the raw code UPSG has been replaced by the translated
            // Carrier and ServiceType, along with package and payer values.
            Assert.Equal("UPS", request.SelectSingleNode("//TelrinoShipRequest/Carrier").InnerText);
            Assert.Equal("Ground", request.SelectSingleNode("//TelrinoShipRequest/ServiceType").InnerText);
            Assert.Equal("Package", request.SelectSingleNode("//TelrinoShipRequest/Packages/Package/PackageType").InnerText);
            Assert.Equal("1", request.SelectSingleNode("//TelrinoShipRequest/Billing/PayerType").InnerText);

            details = await XmlHelper.SendXmlRequestsAsync(details);
            details = XmlHelper.ConvertReponsesToExportTable(details);
            // Writes export.csv into the folder, because LabelJob passed that folder as the export
            // path.
            Exporter.ExportToCsv(details);

            var rows = TestEnvironment.ReadCsv(Path.Combine(folder, "export.csv"));
            Assert.Contains("LabelGuid", rows[0]);
            // Rows are ordered by their first column so that row 1 is the ZZZZ row. With three
            // rows, string order matches numeric order.
            var byRow = rows.Skip(1).OrderBy(r => r[0]).ToList();
            var labelColumn = Array.IndexOf(rows[0], "LabelGuid");
            var statusColumn = Array.IndexOf(rows[0], "StatusDescription");
            // GUIDs of the Type 1 label outputs, taken from the successful records in source
            // order. With this file that means rows 0 and 2.
            var labels = details.ProcessedRecords.Where(r => r.ProcessedSuccessfully).OrderBy(r => r.DataSourceIndex)
                .Select(r => { var x = new XmlDocument(); x.LoadXml(r.XmlResponse); return x.SelectSingleNode("//Labels/Output[Type='1']/Guid").InnerText; });
            // Only the two successful rows carry a label GUID, and it is the one from their own
            // response.
            Assert.Equal(labels, new[] { byRow[0], byRow[2] }.Select(r => r[labelColumn]));
            Assert.True(Guid.TryParse(byRow[0][labelColumn], out _));
            Assert.Contains("Unknown carrier code 'ZZZZ'", byRow[1][statusColumn]);
        }

        [Fact]
        public void NodeIsSkippedWithoutAMatchingCustomActionRow()
        {
            var job = LabelJob();
            var translationNode = new CytarixXmlSchemaDefinition().GetItemByID(TestEnvironment.NodeID(1, Translation));

            // No CustomActions row has been inserted yet, so there is no import plugin.
            Assert.Null(CustomActionPlugin.GetImportPlugin(translationNode));
            // Inserts a row with the right name but type Export, which the import lookup must
            // still ignore.
            AddAction(Translation, "Export");
            Assert.Null(CustomActionPlugin.GetImportPlugin(translationNode));
            Assert.Null(CustomActionPlugin.GetExportPlugin(new CytarixXmlSchemaDefinition().GetItemByID(TestEnvironment.NodeID(2, Label))));

            var request = new XmlDocument();
            request.LoadXml(Generate(job).XmlRequests[0]);
            // With no plugin, the request has no translated Carrier element and carries the raw
            // column value unchanged.
            Assert.Null(request.SelectSingleNode("//TelrinoShipRequest/Carrier"));
            Assert.Equal("UPSG", request.SelectSingleNode("//TelrinoShipRequest/CarrierCode").InnerText);
        }
    }
}
