/*
 * Tests the library calls behind the settings screens against a freshly seeded SQLite database. It
 * covers checking a tenant URL against the Python server the test starts, adding and editing a
 * custom action, adding, enabling and deleting an XML schema with its nodes, and pointing the
 * database at a shared path. Each test gets a new database from the constructor. The tenant test
 * kills its server in finally, so no process outlives a failed assertion.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Xunit;

namespace ELDALIA.CYTARIX.Batch.Tests
{
    /// <summary>
    /// The library calls the configuration app's settings tabs end in.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so this runs before every test
        /// and none sees rows left by another.
        /// </summary>
        public SettingsTests() => TestEnvironment.FreshDatabase();

        [Fact]
        public async Task TenantUrlIsCheckedForFormReachabilityAndApiKey()
        {
            // No API settings row is saved here; the TenantApi objects below carry the URL, user
            // and key directly.
            var cytarix = TestEnvironment.StartCytarix(saveSettings: false);
            try
            {
                var url = new Uri(TestEnvironment.CytarixUrl);
                Assert.True(url.IsValid());
                Assert.True(await url.TenantIsReachableAsync());
                Assert.True(await url.ApiKeyIsValid(new TenantApi { Url = url, Username = TestEnvironment.User, ApiKey = TestEnvironment.ApiKey }));
                // The same reachable URL with a wrong key must report false, so a reachable tenant
                // alone does not make the check pass.
                Assert.False(await url.ApiKeyIsValid(new TenantApi { Url = url, Username = TestEnvironment.User, ApiKey = "wrong" }));
            }
            finally
            {
                cytarix.Stop();
            }
        }

        [Fact]
        public void CustomActionIsAddedAndEditedWithTheFileNameTheLoaderReads()
        {
            // RemoveFilePath strips the folder, leaving only "My.Actions.dll", as the assertion
            // below confirms.
            new CustomActions { ActionName = "~My.Action", ActionType = "Import", Purpose = "first", DLLFileName = @"C:\Plugins\My.Actions.dll".RemoveFilePath() }.InsertItem();

            var saved = new CustomActions().GetList().Single();
            Assert.Equal("My.Actions.dll", saved.DLLFileName);
            saved.ActionType = "Export";
            saved.Purpose = "second";
            saved.UpdateItem();

            var edited = new CustomActions().GetItemByID(saved.ID);
            Assert.Equal("Export", edited.ActionType);
            Assert.Equal("second", edited.Purpose);
            // The name is not part of the edit, so it must come back unchanged after UpdateItem.
            Assert.Equal("~My.Action", edited.ActionName);
        }

        [Fact]
        public void SchemaIsAddedFlaggedAndDeletedWithItsNodes()
        {
            // Flags are stored as the strings "True" and "False"; EnabledBool turns the stored
            // text into a bool.
            new CytarixXmlSchemas { SchemaName = "Returns", LastUpdated = DateTime.Now.ToString(), Enabled = "False", IsRequest = "True" }.InsertItem();
            var schema = new CytarixXmlSchemas().GetList().Single(s => s.SchemaName == "Returns");
            foreach (var name in new[] { "OrderID", "Reason" })
                new CytarixXmlSchemaDefinition { SchemaID = schema.ID, NodeName = name, NodeDisplayName = name, ParentNodeName = "Return", XPath = "//Return/" + name, DataType = "String", Required = "False", Hidden = "False" }.InsertItem();

            schema.Enabled = "True";
            schema.UpdateItem();
            Assert.True(new CytarixXmlSchemas().GetItemByID(schema.ID).EnabledBool);

            // The nodes are found by column name and value as text, and come back in the order
            // they were inserted.
            var nodes = new CytarixXmlSchemaDefinition().GetListToBeDeleted("SchemaID", schema.ID.ToString());
            Assert.Equal(new[] { "OrderID", "Reason" }, nodes.Select(n => n.NodeName));
            nodes.DeleteByID();
            new CytarixXmlSchemas().GetListToBeDeleted("ID", schema.ID.ToString()).DeleteByID();

            Assert.DoesNotContain(new CytarixXmlSchemaDefinition().GetList(), n => n.SchemaID == schema.ID);
            // The seeded database holds two schemas, so once the added one is gone the count is
            // back to two.
            Assert.Equal(2, new CytarixXmlSchemas().GetList().Count);
            // A column name carrying extra SQL text must be rejected with ArgumentException
            // instead of being used in the query.
            Assert.Throws<ArgumentException>(() => new CytarixXmlSchemaDefinition().GetListToBeDeleted("SchemaID; DROP TABLE Jobs", "1"));
        }

        [Fact]
        public void SharedDatabaseSettingMovesTheDatabase()
        {
            // The database folder is found by cutting "\CytarixBatchDB.sqlite" off the path, as on
            // Windows; MONO_IOMAP maps the backslash.
            var shared = TestEnvironment.NewFolder() + "\\CytarixBatchDB.sqlite";
            try
            {
                AppSettings.WriteAppSetting("SharedDBPath", shared);
                AppSettings.WriteAppSetting("SharedDB", "True");

                Assert.Equal(shared, AppSettings.SqliteDBPath);
                // Reading the list after switching creates and seeds the database at the shared
                // path, which is why the file check comes after it.
                Assert.Equal(2, new JobFileTypes().GetList().Count);
                Assert.True(File.Exists(shared));
            }
            finally
            {
                // Both settings are written back in finally, because App.config is shared by the
                // tests that run after this one.
                AppSettings.WriteAppSetting("SharedDBPath", string.Empty);
                AppSettings.WriteAppSetting("SharedDB", "False");
            }
            // With the shared setting off, the path falls back to a location under the
            // application's base directory.
            Assert.StartsWith(AppContext.BaseDirectory, AppSettings.SqliteDBPath);
        }
    }
}
