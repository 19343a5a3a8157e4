/*
 * Shared helpers for the tests. They reset the SQLite database and App.config settings, make
 * unique temporary folders, start Python scripts on free local ports, run the batch service around
 * a test body, and build and persist delimited jobs. StartCytarix sets CytarixUrl, which later
 * calls read. NewJob relies on node XPaths present in the seeded schemas 1 and 2. The assembly
 * attribute turns off parallel test runs, since all tests share one database file and one settings
 * file.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ELDALIA.CYTARIX.Batch.Tests
{
    /// <summary>
    /// What the tests share: a fresh database per test, a temporary folder, the CYTARIX stand-in
    /// and jobs set up the way the configuration app saves them.
    /// </summary>
    public static class TestEnvironment
    {
        /// <summary>
        /// These credentials go to the server script on its command line and into the saved API
        /// settings, so the two always agree.
        /// </summary>
        public const string User = "batchuser";
        public const string ApiKey = "key-123";

        public static string RepositoryRoot
        {
            get
            {
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                // Walks up from the test binaries' folder until it reaches the folder holding the
                // solution file, so script paths resolve however deep the build output sits.
                while (!File.Exists(Path.Combine(dir.FullName, "ELDALIA.CYTARIX.Batch.sln")))
                    dir = dir.Parent;
                return dir.FullName;
            }
        }

        /// <summary>
        /// Deletes the database so that the next call creates and seeds it again, and resets the
        /// App.config settings the tests change.
        /// </summary>
        public static void FreshDatabase()
        {
            // Deleting only when the file exists lets the first test run start with no database at
            // all.
            if (File.Exists(AppSettings.SqliteDBPath))
                File.Delete(AppSettings.SqliteDBPath);
            AppSettings.WriteAppSetting("CreatePlaceholder", "False");
            AppSettings.WriteAppSetting("MaximumConsecutiveRequestFails", "5");
        }

        public static string NewFolder()
        {
            // A GUID in "N" format is 32 hex digits without hyphens, so each call gets its own
            // folder under the temp directory's cytarix-tests folder.
            var dir = Path.Combine(Path.GetTempPath(), "cytarix-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        public static int FreePort()
        {
            // Port 0 asks the operating system for any free port; the listener is stopped right
            // away so the Python script can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static Process StartPython(string script, string arguments, Action<ProcessStartInfo> configure = null)
        {
            // The script path is quoted so folder names with spaces reach Python as one argument.
            var info = new ProcessStartInfo("/usr/bin/python3", $"\"{Path.Combine(RepositoryRoot, script)}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardError = true,
            };
            // Callers can change the start info, for example the environment or working folder,
            // before the process starts.
            configure?.Invoke(info);
            var process = Process.Start(info);
            // Standard error is redirected and read asynchronously into an empty handler, which
            // drains the pipe so a chatty script cannot fill it and stall.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Set by StartCytarix and read by tests that need the address of the server it started.
        /// </summary>
        public static string CytarixUrl { get; private set; }

        /// <summary>
        /// Starts the CYTARIX stand-in and saves API settings row 1 pointing at it.
        /// </summary>
        public static Process StartCytarix(bool saveSettings = true)
        {
            var port = FreePort();
            var process = StartPython("stubs/Cytarix/cytarix_standin.py", $"{port} {User} {ApiKey} \"{Path.Combine(RepositoryRoot, "stubs/Cytarix/carriers.csv")}\"");
            CytarixUrl = $"http://127.0.0.1:{port}/";
            // Polls until the server answers the reachability check; any exception, such as a
            // refused connection while it is still starting, counts as not yet reachable.
            WaitFor(() => { try { return new Uri(CytarixUrl).TenantIsReachableAsync().Result; } catch { return false; } });
            if (saveSettings)
                new CytarixApiSettings { URL = CytarixUrl, Username = User, ApiKey = ApiKey }.InsertItem();
            return process;
        }

        /// <summary>
        /// Runs the batch service, as its host does, while action runs, then stops it.
        /// </summary>
        public static T WhileServiceRuns<T>(Func<T> action)
        {
            // The service is stopped in finally, so a failing action still leaves no service
            // running into the next test.
            var service = new ELDALIA.CYTARIX.Batch.WindowService.Service();
            service.Start();
            try
            {
                return action();
            }
            finally
            {
                service.Stop();
            }
        }

        /// <summary>
        /// Adapts an action to the generic overload by returning a dummy true that is thrown away.
        /// </summary>
        public static void WhileServiceRuns(Action action) => WhileServiceRuns(() => { action(); return true; });

        /// <summary>
        /// Drops a file at path as a user would: written elsewhere, then moved in whole.
        /// </summary>
        public static void DropFile(string path, Action<string> writeFile)
        {
            // The staged copy keeps the target's file name but sits in a fresh temporary folder,
            // so nothing under path exists until the move.
            var staged = Path.Combine(NewFolder(), Path.GetFileName(path));
            writeFile(staged);
            // File.Move without the overwrite overload throws if a file already exists at path.
            File.Move(staged, path);
        }

        public static void Stop(this Process process)
        {
            // Kill is only called on a live process; WaitForExit then blocks until it has really
            // ended, so its port and files are released.
            if (!process.HasExited)
                process.Kill();
            process.WaitForExit();
        }

        public static void WaitFor(Func<bool> condition, int seconds = 30)
        {
            var end = DateTime.Now.AddSeconds(seconds);
            // The condition is checked before the deadline, so one already true returns at once;
            // otherwise, with the default 30 seconds and 100 ms sleeps, it gets about 300 tries
            // before the TimeoutException.
            while (!condition())
            {
                if (DateTime.Now > end)
                    throw new TimeoutException("Condition not met in time.");
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Single throws unless exactly one node of the schema has that XPath.
        /// </summary>
        public static int NodeID(int schemaID, string xpath) =>
            new CytarixXmlSchemaDefinition().GetList().Single(n => n.SchemaID == schemaID && n.XPath == xpath).ID;

        /// <summary>
        /// A delimited job as the configuration app saves it: request nodes mapped to file columns
        /// (or fixed values), CSV and grouped XML exports into exportFolder.
        /// </summary>
        public static BatchJob NewJob(string name, string filePath, string exportFolder, Dictionary<string, string> columnMappings, string delimitor = "COMMA")
        {
            // The delimiter and file type rows come from the seeded tables; the name passed in,
            // such as "COMMA", must match exactly one delimiter row.
            var delimitors = new JobFileTypeDelimitors().GetList();
            var delimited = new JobFileTypes().GetDelimitedType();
            // Schema 1 supplies the request nodes and schema 2 the response nodes. The UserName
            // node gets a fixed value rather than file data. Two export columns read response
            // nodes, while "Batch" writes the fixed text "B1" even though it still names a node
            // ID.
            var job = new BatchJob
            {
                JobName = name,
                CreatedBy = "tester",
                CreatedDTG = DateTime.Now.ToString(),
                FileType = delimited.FileType,
                FileTypeID = delimited.ID,
                FilePathLocation = filePath,
                HasHeaders = 1,
                FileDelimitor = delimitor,
                FileDelimitorID = delimitors.Single(d => d.Delimitor == delimitor).ID,
                RunInOrder = "False",
                FixedWidthColumnDefinitions = new List<FixedWidthColumnDefinition>(),
                MappedNodesWithValue = new List<MappedXmlNodes>
                {
                    new MappedXmlNodes { SchemaID = 1, CytarixXmlNodeID = NodeID(1, "//TelrinoShipRequest/UserName"), Value = User, IsFileImportData = "False" }
                },
                JobExports = new JobExports
                {
                    SchemaID = 2,
                    FilePath = exportFolder,
                    FileName = "export.csv",
                    HasColumnHeaders = "True",
                    AppendDateTime = "False",
                    ExportNotRequired = "False",
                    ExportCSV = "True",
                    ExportXMls = "True",
                    ExportXMlGroupingColumn = "Country",
                    ExportNotification = "False",
                    NotificationEmails = "",
                    ExportLabels = "False",
                },
                JobExportMappings = new List<JobExportMappings>
                {
                    new JobExportMappings { FromXML = "True", ColumnName = "ShipmentID", XmlSchemaDefinitionID = NodeID(2, "//TelrinoShipResponse/ShipmentID") },
                    new JobExportMappings { FromXML = "True", ColumnName = "WayBill", XmlSchemaDefinitionID = NodeID(2, "//TelrinoShipResponse/Packages/Package/WayBillNumber") },
                    new JobExportMappings { FromXML = "False", ColumnName = "Batch", ColumnData = "B1", XmlSchemaDefinitionID = NodeID(2, "//TelrinoShipResponse/Weight") },
                },
            };
            // Each key is a path below the request root and each value a file column; for example
            // "Receiver/City" maps node //TelrinoShipRequest/Receiver/City to column "City".
            foreach (var mapping in columnMappings)
                job.MappedNodesWithValue.Add(new MappedXmlNodes { SchemaID = 1, CytarixXmlNodeID = NodeID(1, "//TelrinoShipRequest/" + mapping.Key), Value = mapping.Value, IsFileImportData = "True" });
            return job;
        }

        /// <summary>
        /// The request nodes a shipment needs, mapped to columns of the same names.
        /// </summary>
        public static Dictionary<string, string> ShipmentColumns => new[] { "CarrierCode", "Packages/Package/Weight", "Receiver/CompanyName", "Receiver/Street", "Receiver/City", "Receiver/Region", "Receiver/PostalCode", "Receiver/Country" }
            .ToDictionary(x => x, x => x.Split('/').Last());

        /// <summary>
        /// The header names match the ShipmentColumns values. The first company name is quoted
        /// because it contains a comma. The second row has weight 0, and each of the three rows has
        /// a different Country for the grouped XML export.
        /// </summary>
        public const string ShipmentCsv =
            "CarrierCode,Weight,CompanyName,Street,City,Region,PostalCode,Country\n" +
            "UPSG,2.5,\"Acme, Inc.\",1 Main St,Springfield,IL,62701,US\n" +
            "FXGR,0,Bolt Ltd,2 High St,Leeds,WY,LS1 1AA,GB\n" +
            "UPS2,10,Cog GmbH,3 Ring,Berlin,BE,10115,DE\n";

        public static BatchJob SaveAndLoad(BatchJob job)
        {
            // The job is looked up by name with Single, so job names must be unique within one
            // test.
            job.SaveJob();
            var id = new Jobs().GetList().Single(j => j.Name == job.JobName).ID;
            // Reloading by ID returns what was actually stored, not the object that was built in
            // memory.
            return new BatchJob().GetJob(id);
        }

        /// <summary>
        /// Each line is parsed on its own with quotes honoured, so "Acme, Inc." stays one field; a
        /// quoted field spanning lines would not be rejoined.
        /// </summary>
        public static List<string[]> ReadCsv(string path) =>
            File.ReadAllLines(path).Select(l => new Microsoft.VisualBasic.FileIO.TextFieldParser(new StringReader(l)) { Delimiters = new[] { "," }, HasFieldsEnclosedInQuotes = true }.ReadFields()).ToList();
    }
}
