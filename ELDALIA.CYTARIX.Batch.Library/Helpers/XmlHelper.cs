/*
 * Runs a batch through three steps that each take and return the same ExecutionDetails: generate,
 * send and convert. GenerateXmlRequests reads the source file into a DataTable and builds one XML
 * request string per row from the job's mappings. SendXmlRequestsAsync then sends those strings
 * either one at a time in order or concurrently with at most 20 in flight, collecting a
 * ProcessedRecord per request and PlaceHolder entries for requests the service refused.
 * ConvertReponsesToExportTable finally turns the records into a DataTable of mapped response
 * values and statuses. The send step shares its results through static collections that are reset
 * at the start of each batch.
 */
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Interfaces;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.FileProcessing;
using ELDALIA.CYTARIX.Batch.Library.CYTARIX;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;

namespace ELDALIA.CYTARIX.Batch.Library.Helpers
{
    /// <summary>
    /// Turns source rows into XML requests, sends them, and maps the responses into an export
    /// table. The send state is held in static fields, so only one batch is sent at a time: a
    /// second run's send step waits until the first one's has finished.
    /// </summary>
    public static class XmlHelper
    {
        /// <summary>
        /// Created with 20 slots for each concurrent batch in SendBatchAsync. Only
        /// ProcessRequestAsync uses it.
        /// </summary>
        private static SemaphoreSlim _requestSlots;
        /// <summary>
        /// Filled from many tasks at once, which is why it is a ConcurrentBag. The bag's order is
        /// not source order, so each record's DataSourceIndex carries its source row.
        /// </summary>
        private static ConcurrentBag<ProcessedRecord> _resultCollection;
        /// <summary>
        /// Placeholder outcomes for the current batch, added by HandleXmlResponse and read by both
        /// send paths.
        /// </summary>
        private static ConcurrentBag<PlaceHolder> _placeholders;
        private static readonly SemaphoreSlim _oneBatchAtATime = new SemaphoreSlim(1, 1);

        /// <summary>
        /// Builds the export table with one row per processed record. Successful records get their
        /// status and each mapped value, taken either from the response XML, from a custom export
        /// action, or from the mapping's fixed ColumnData. Failed records get only a status code
        /// and description.
        /// </summary>
        public static ExecutionDetails ConvertReponsesToExportTable(ExecutionDetails executionDetails)
        {
            var newTable = new DataTable();
            var jobExportMappings = executionDetails.BatchJob.JobExportMappings;
            executionDetails.ProgressUpdater?.Invoke("Converting Responses to Export Table - Configuring Export Table");

            // With mappings named Tracking and Cost, the columns are SourceRowIndex, Tracking,
            // Cost, StatusCode and StatusDescription, in that order.
            newTable.Columns.Add("SourceRowIndex");
            foreach (var col in jobExportMappings)
            {
                // A mapping of the CarrierLabel custom action gets a column named LabelGuid instead
                // of its own name, because that is the column the custom export action writes to.
                var xpath = new CytarixXmlSchemaDefinition().GetItemByID(col.XmlSchemaDefinitionID.Value).XPath;
                if (xpath == "~ELDALIA.CYTARIX.Batch.CustomActions.CarrierLabel")
                    newTable.Columns.Add("LabelGuid");
                else
                    newTable.Columns.Add(col.ColumnName);
            }
            newTable.Columns.Add("StatusCode");
            newTable.Columns.Add("StatusDescription");

            var rowCounter = 1;

            // Rows follow the order of ProcessedRecords. After a concurrent send this is the bag's
            // order, so SourceRowIndex is what ties a row back to its source.
            foreach (var record in executionDetails.ProcessedRecords)
            {
                executionDetails.ProgressUpdater?.Invoke($"Converting XML Responses into Export Table - Inserting Response {rowCounter} of {executionDetails.ProcessedRecords.Count}");
                var exportRow = newTable.NewRow();
                exportRow["SourceRowIndex"] = record.DataSourceIndex;
                var xmlDoc = new XmlDocument();
                if (record.ProcessedSuccessfully)
                {
                    xmlDoc.LoadXml(record.XmlResponse);
                    // Both Status elements must be present somewhere in the response, otherwise
                    // reading InnerText throws.
                    var status = xmlDoc.SelectSingleNode("//*/Status/Code").InnerText;
                    var statusDescription = xmlDoc.SelectSingleNode("//*/Status/Description").InnerText;
                    exportRow["StatusCode"] = status;
                    exportRow["StatusDescription"] = statusDescription;

                    foreach (var mapping in jobExportMappings)
                    {
                        // FromXML is compared as the exact text "True". Any other value writes the
                        // mapping's constant ColumnData instead.
                        if (mapping.FromXML == "True")
                        {
                            var definition = new CytarixXmlSchemaDefinition().GetItemByID(mapping.XmlSchemaDefinitionID.Value);
                            // A "~" in the XPath marks a custom export action, and the plugin may
                            // return a different row. When no plugin is found, that mapping writes
                            // nothing.
                            if (definition.XPath.Contains("~"))
                            {
                                var customAction = CustomActionPlugin.GetExportPlugin(definition);
                                if (customAction != null)
                                    exportRow = customAction.CustomAction(executionDetails.BatchJob, exportRow, xmlDoc, definition);
                            }
                            else
                            {
                                exportRow[mapping.ColumnName] = xmlDoc.SelectSingleNode(definition.XPath)?.InnerText;

                            }
                        }
                        else
                        {
                            exportRow[mapping.ColumnName] = mapping.ColumnData;
                        }
                    }
                }
                else
                {
                    // In the export table, StatusCode "2" marks a request the service refused,
                    // which was routed to a placeholder. StatusCode "0" marks a transport failure
                    // or an exception. Only the "2" case has a response document to read.
                    if (record.PlaceHolderRequested)
                    {
                        xmlDoc.LoadXml(record.XmlResponse);
                        var statusDescription = xmlDoc.SelectSingleNode("//*/Status/Description").InnerText;
                        exportRow["StatusCode"] = "2";
                        exportRow["StatusDescription"] = "PlaceHolder Label Requested:  " + statusDescription;
                    }
                    else
                    {
                        exportRow["StatusCode"] = "0";
                        exportRow["StatusDescription"] = record.FailedReason.Message;

                    }
                }
                newTable.Rows.Add(exportRow);
                rowCounter++;
            }
            executionDetails.ProgressUpdater?.Invoke("All XML Responses Processed into the Export Table");
            executionDetails.Status = new ExecutionStatus { IsComplete = true };
            executionDetails.ExportTable = newTable;
            return executionDetails;
        }


        /// <summary>
        /// Holds the single batch slot for the whole send. Releasing it in finally frees the slot
        /// even when sending throws.
        /// </summary>
        public static async Task<ExecutionDetails> SendXmlRequestsAsync(ExecutionDetails executionDetails)
        {
            await _oneBatchAtATime.WaitAsync();
            try
            {
                return await SendBatchAsync(executionDetails);
            }
            finally
            {
                _oneBatchAtATime.Release();
            }
        }

        /// <summary>
        /// Checks the API settings, resets the shared result collections and then picks the
        /// sequential or the concurrent path. Invalid settings return at once with an incomplete
        /// status and send nothing.
        /// </summary>
        private static async Task<ExecutionDetails> SendBatchAsync(ExecutionDetails executionDetails)
        {

            var cytarixClient = new CytarixClient();
            if (!cytarixClient.ApiSettingsValid())
            {
                executionDetails.Status = new ExecutionStatus { IsComplete = false, Exception = new Exception("API Settings are invalid") };
                return executionDetails;
            }

            // The check is case-sensitive, so only "True" selects sequential sending.
            var runInOrder = executionDetails.BatchJob.RunInOrder == "True";

            // These are reset before the branch because the sequential path also reads
            // _placeholders when it finishes.
            _placeholders = new ConcurrentBag<PlaceHolder>();
            _resultCollection = new ConcurrentBag<ProcessedRecord>();

            if (runInOrder) return await ProcessRequestSingleThreadedAsync(cytarixClient, executionDetails);

            _requestSlots = new SemaphoreSlim(20);

            var requestTasks = new List<Task>();
            var xmlRequests = executionDetails.XmlRequests;
            // Every task is created up front and then waits for one of the 20 slots. row + 1 gives
            // 1-based indexes that match the source row numbers used by GenerateXmlRequests.
            for (var row = 0; row < xmlRequests.Count; row++)
            {
                requestTasks.Add(ProcessRequestAsync(row + 1, cytarixClient, xmlRequests[row], executionDetails));
            }

            // ProcessRequestAsync catches its own exceptions and records them, so WhenAll
            // completes without faulting from them and the bags are read only after every task has
            // ended.
            await Task.WhenAll(requestTasks);

            executionDetails.Status = new ExecutionStatus { IsComplete = true };
            executionDetails.ProcessedRecords = _resultCollection.ToList();
            executionDetails.PlaceHolders = _placeholders.ToList();

            return executionDetails;
        }

        /// <summary>
        /// Sends requests in source order and stops early when the user cancels or when failures
        /// in a row reach the limit. A limit of 0 or less disables the failure check.
        /// </summary>
        private static async Task<ExecutionDetails> ProcessRequestSingleThreadedAsync(CytarixClient cytarixClient, ExecutionDetails executionDetails)
        {

            // The limit is read once per batch. A value of 3 stops the run before the fourth
            // request, after three failures in a row.
            var maximumConsecutiveRequestFails = AppSettings.MaximumConsecutiveRequestFails;

            var processedRecords = new List<ProcessedRecord>();

            return await Task.Run(async () =>
            {
                var failureCount = 0;
                var rowIndex = 1;

                var totalRecords = executionDetails.XmlRequests.Count;

                // rowIndex starts at 1 and increases once per request, whatever the outcome, so it
                // matches the source row number.
                foreach (var request in executionDetails.XmlRequests)
                {
                    executionDetails.ProgressUpdater?.Invoke($"Processing XML Request {rowIndex} of {totalRecords} - Sending Request");

                    // With a limit of 3, processing stops before the fourth request once three
                    // requests in a row have failed.
                    if (maximumConsecutiveRequestFails > 0 && failureCount >= maximumConsecutiveRequestFails)
                    {
                        executionDetails.ProcessedRecords = processedRecords;
                        executionDetails.Status = new ExecutionStatus { IsComplete = false, Exception = new Exception($"{maximumConsecutiveRequestFails.ToString().Trim()} consecutive requests have failed, processing was stopped") };
                        return executionDetails;
                    }
                    try
                    {
                        // Checked before each send. Records gathered so far are returned, and
                        // later requests get no record at all.
                        if (executionDetails.CancelToken.IsCancellationRequested)
                        {
                            executionDetails.ProcessedRecords = processedRecords;
                            executionDetails.Status = new ExecutionStatus { IsComplete = false, Exception = new Exception("User has cancelled processing.") };
                            return executionDetails;
                        }

                        // Each request is awaited before the next one starts, which keeps the
                        // responses in source order.
                        var response = await Task.Run(() => cytarixClient.XmlServiceAsync(request));
                        if (response.Successful)
                        {
                            // HandleXmlResponse also adds to _resultCollection, but this path
                            // returns its own processedRecords list. A refused request comes back
                            // with ProcessedSuccessfully false and counts as a failure.
                            var record = await HandleXmlResponse(rowIndex, request, executionDetails, totalRecords, response);
                            if (!record.ProcessedSuccessfully)
                            {
                                // failureCount is reset on success, so only failures that happen
                                // in a row are counted.
                                failureCount++;
                                // Interpolating FailedReason inserts the inner exception's
                                // ToString, so the message includes the exception's type name.
                                processedRecords.Add(new ProcessedRecord
                                {
                                    ProcessedSuccessfully = record.ProcessedSuccessfully,
                                    PlaceHolderRequested = record.PlaceHolderRequested,
                                    DataSourceIndex = rowIndex,
                                    FailedReason = new Exception($"Failure Reason: {record.FailedReason} "),
                                    XmlRequest = request,
                                    XmlResponse = response.Content
                                });
                            }
                            else
                            {
                                failureCount = 0;
                                processedRecords.Add(new ProcessedRecord { ProcessedSuccessfully = record.ProcessedSuccessfully, PlaceHolderRequested = false, DataSourceIndex = rowIndex, FailedReason = null, XmlRequest = request, XmlResponse = response.Content });
                            }
                        }
                        else
                        {
                            // A non-successful HTTP result is recorded with its status code and
                            // counts toward the consecutive failures.
                            processedRecords.Add(new ProcessedRecord
                            {
                                ProcessedSuccessfully = false,
                                PlaceHolderRequested = false,
                                DataSourceIndex = rowIndex,
                                FailedReason = new Exception($"Failure Status Code: {response.Response.StatusCode}"),
                                XmlRequest = request,
                                XmlResponse = response.Content
                            });
                            failureCount++;
                            executionDetails.ProgressUpdater?.Invoke($"Processing XML Request {rowIndex} of {executionDetails.XmlRequests.Count} - CYTARIX Return a Status Code of {response.Response.StatusCode}");
                        }
                    }
                    catch (Exception ex)
                    {
                        // An exception counts toward the consecutive failures and is recorded, and
                        // then the loop goes on to the next request.
                        failureCount++;
                        processedRecords.Add(new ProcessedRecord { ProcessedSuccessfully = false, PlaceHolderRequested = false, DataSourceIndex = rowIndex, FailedReason = ex, XmlRequest = request, XmlResponse = null });
                        executionDetails.ProcessedRecords = processedRecords;
                        executionDetails.Status = new ExecutionStatus { IsComplete = false, Exception = ex };
                    }
                    rowIndex++;
                }
                // Reached only when every request has been attempted without an early return.
                executionDetails.ProgressUpdater?.Invoke($"{processedRecords.Count} XML Responses Received from CYTARIX and Parsed");
                executionDetails.Status = new ExecutionStatus { IsComplete = true };
                executionDetails.ProcessedRecords = processedRecords;
                executionDetails.PlaceHolders = _placeholders.ToList();
                return executionDetails;
            });
        }

        /// <summary>
        /// Sends one request in the concurrent path. It relies on _requestSlots and
        /// _resultCollection having been set by SendBatchAsync, waits for a free slot, and gives
        /// the slot back in finally.
        /// </summary>
        public static async Task ProcessRequestAsync(int rowIndex, CytarixClient cytarixClient, string request, ExecutionDetails executionDetails)
        {
            await _requestSlots.WaitAsync();

            ProcessedRecord record;

            try
            {
                var totalRecords = executionDetails.XmlRequests.Count;

                // Cancellation throws inside the try, so the catch below records it as a failed
                // record. Each remaining task does the same, which means the batch still finishes
                // with a record per cancelled request instead of stopping.
                executionDetails.CancelToken.ThrowIfCancellationRequested();
                executionDetails.ProgressUpdater?.Invoke($"Processing XML Request {rowIndex} of {totalRecords} - Sending Request");

                Logger.Debug($"Processing XML Request {rowIndex} of {totalRecords} - Sending Request");

                var response = await cytarixClient.XmlServiceAsync(request);
                if (response.Successful)
                {
                    // On a successful response HandleXmlResponse adds the record itself, so
                    // nothing is added here.
                    await HandleXmlResponse(rowIndex, request, executionDetails, totalRecords, response);
                }
                else
                {
                    record = new ProcessedRecord
                    {
                        ProcessedSuccessfully = false,
                        PlaceHolderRequested = false,
                        DataSourceIndex = rowIndex,
                        FailedReason = new Exception($"Failure Status Code: {response.Response.StatusCode}"),
                        XmlRequest = request,
                        XmlResponse = response.Content
                    };
                    _resultCollection.Add(record);
                    executionDetails.ProgressUpdater?.Invoke($"Processing XML Request {rowIndex} of {totalRecords} - CYTARIX Return a Status Code of {response.Response.StatusCode}");
                }
            }
            catch (Exception ex)
            {
                record = new ProcessedRecord
                {
                    ProcessedSuccessfully = false,
                    PlaceHolderRequested = false,
                    DataSourceIndex = rowIndex,
                    FailedReason = ex,
                    XmlRequest = request,
                    XmlResponse = null
                };
                _resultCollection.Add(record);
            }

            finally
            {
                _requestSlots.Release();
            }
        }

        /// <summary>
        /// Reads the status from a successful HTTP response. Code "0" means the service refused the
        /// request: it is recorded as failed with a placeholder requested, and a placeholder entry
        /// is added. Any other code, such as "1", counts as success. Either way the record is added
        /// to _resultCollection and also returned.
        /// </summary>
        private static async Task<ProcessedRecord> HandleXmlResponse(int rowIndex, string request, ExecutionDetails executionDetails, int totalRecords, CytarixClientResponse webResponse)
        {
            executionDetails.ProgressUpdater?.Invoke($"Processing XML Request {rowIndex} of {totalRecords} - Response Received");
            Logger.Debug($"Processing XML Request {rowIndex} of {totalRecords} - Response Received");

            var xmlResponseDoc = new XmlDocument();
            xmlResponseDoc.LoadXml(webResponse.Content);

            // Both Status elements must exist in the response, or reading InnerText throws.
            var responseStatus = xmlResponseDoc.SelectSingleNode("//*/Status/Code").InnerText;
            var responseStatusDescription = xmlResponseDoc.SelectSingleNode("//*/Status/Description").InnerText;
            var result = new ProcessedRecord();
            if (responseStatus == "0")
            {
                result.ProcessedSuccessfully = false;
                result.PlaceHolderRequested = true;
                result.DataSourceIndex = rowIndex;
                result.FailedReason = new Exception(responseStatusDescription);
                result.XmlRequest = request;
                result.XmlResponse = webResponse.Content;
                _resultCollection.Add(result);
                executionDetails.ProgressUpdater?.Invoke($"Processing XML Request {rowIndex} of {totalRecords}" + " - Request Failed, Sending Placeholder Request");

                PlaceHolder placeHolder = null;
                // With CreatePlaceholder on, a placeholder label is requested, and the entry
                // counts as successful only when that second call succeeds. With it off, the entry
                // keeps the original request and response and is marked unsuccessful.
                if (AppSettings.CreatePlaceholder)
                {
                    placeHolder = await Task.Run(() => RequestPlaceHolderAsync());
                    _placeholders.Add(new PlaceHolder
                    {
                        ProcessedSuccessfully = placeHolder != null,
                        DataSourceIndex = rowIndex,
                        FailedReason = placeHolder == null ? new Exception("PlaceHolder Label Request Failed") : null,
                        PlaceHolderXmlRequest = placeHolder?.PlaceHolderXmlRequest,
                        PlaceHolderXmlResponse = placeHolder?.PlaceHolderXmlResponse
                    });
                }
                else
                {
                    _placeholders.Add(new PlaceHolder { ProcessedSuccessfully = false, DataSourceIndex = rowIndex, FailedReason = new Exception(responseStatusDescription), PlaceHolderXmlRequest = request, PlaceHolderXmlResponse = webResponse.Content });
                }
            }
            else
            {
                result.ProcessedSuccessfully = true;
                result.PlaceHolderRequested = false;
                result.DataSourceIndex = rowIndex;
                result.FailedReason = null;
                result.XmlRequest = request;
                result.XmlResponse = webResponse.Content;
                _resultCollection.Add(result);
            }

            return result;
        }

        /// <summary>
        /// Loads the source file and builds one XML document per data row from the job's mappings.
        /// The strings are stored in ExecutionDetails.XmlRequests in row order.
        /// </summary>
        public static ExecutionDetails GenerateXmlRequests(ExecutionDetails executionDetails)
        {
            var completedRequests = new List<string>();
            DataTable data = null;
            var attempt = 1;
            executionDetails.ProgressUpdater?.Invoke("Loading Data From Source File");
            // Up to six attempts, sleeping 500 ms after each IOException. Six failures add up to
            // about three seconds and raise an IOException wrapping the last one. Other exceptions
            // propagate at once.
            while (attempt <= 6)
            {
                try
                {
                    data = ExtractFileData(executionDetails);
                    break;
                }
                catch (System.IO.IOException ioEx)
                {
                    System.Threading.Thread.Sleep(500);
                    attempt++;
                    if (attempt > 6)
                    {
                        throw new System.IO.IOException("The source file could not be accessed after three seconds.", ioEx);
                    }
                }
            }
            // Loaded once per run, so the loop below looks definitions up in memory.
            var nodeDefinitions = executionDetails.BatchJob.GetNodeDefinitions();

            var rowCounter = 1;
            foreach (DataRow row in data.Rows)
            {
                executionDetails.ProgressUpdater?.Invoke($"Generating XML Documents {rowCounter} of {data.Rows.Count}");

                var xmlDoc = new XmlDocument();
                // Every mapping is applied once per column. For example, 4 columns and 3 mappings
                // make 12 passes per row. A file-import mapping writes only on the column named by
                // its Value, a constant mapping writes the same text on each pass, and a custom
                // import action runs on each pass.
                foreach (DataColumn col in data.Columns)
                {
                    //first check the  mapping table so we don't have to iterate over all of the definitions.

                    foreach (var node in executionDetails.BatchJob.MappedNodesWithValue)
                    {
                        // A mapping whose node ID is not among the schema's definitions is
                        // skipped.
                        var definition = nodeDefinitions.Where(n => n.ID == node.CytarixXmlNodeID).FirstOrDefault();
                        if (definition != null)
                        {
                            if (definition.XPath.StartsWith("~"))
                            {
                                var customAction = CustomActionPlugin.GetImportPlugin(definition);
                                if (customAction != null)
                                    xmlDoc = customAction.CustomAction(definition, row, xmlDoc, node);
                            }
                            else
                            {
                                // The element path is created before the column check, so every
                                // mapped path appears in the document even when no column fills
                                // it.
                                var targetNode = makeXPath(xmlDoc, definition.XPath);
                                // IsFileImportData is compared without regard to case, and a null
                                // value throws here.
                                if (node.IsFileImportData.ToUpper() == "TRUE")
                                {
                                    if (col.ColumnName == node.Value)
                                        targetNode.InnerText = row[col.ColumnName].ToString();
                                }
                                else
                                    targetNode.InnerText = node.Value;
                            }
                        }
                    }
                }
                // The list index plus one equals the rowIndex used when sending, which ties
                // responses back to source rows.
                completedRequests.Add(xmlDoc.OuterXml);
                rowCounter++;
            }

            executionDetails.ProgressUpdater?.Invoke($"{completedRequests.Count} XML Documents Generated");
            executionDetails.XmlRequests = completedRequests;
            executionDetails.Status = new ExecutionStatus { IsComplete = true };
            return executionDetails;
        }

        /// <summary>
        /// Picks the reader in the same order as GetRecordCounts: the Excel file type first, then
        /// the FIXED WIDTH delimiter, then Delimited.
        /// </summary>
        private static DataTable ExtractFileData(ExecutionDetails executionDetails)
        {
            DataTable data;
            if (executionDetails.BatchJob.FileTypeID == new JobFileTypes().GetExcelType().ID)
            {
                var excelImporter = new Excel(executionDetails.BatchJob);
                data = excelImporter.GetData();
            }
            else if (executionDetails.BatchJob.FileDelimitorID == new JobFileTypeDelimitors().GetFixedWidthDelimitor().ID)
            {
                var fixedWidthImporter = new FixedWidth(executionDetails.BatchJob);
                data = fixedWidthImporter.GetData();
            }
            else
            {
                var delimitedImporter = new Delimited(executionDetails.BatchJob);
                data = delimitedImporter.GetData();
            }

            return data;
        }

        /// <summary>
        /// Returns the element at xpath, creating any missing elements along the way, starting from
        /// the document itself.
        /// </summary>
        public static XmlNode makeXPath(XmlDocument doc, string xpath)
        {
            return makeXPath(doc, doc, xpath);
        }

        /// <summary>
        /// Handles one path segment per call. For "/Request/Shipment/Weight", trimming and
        /// splitting give Request, which is found or created under parent, and the call recurses
        /// with "Shipment/Weight". Once the rest is empty, Split yields a single empty string and
        /// the last element is returned.
        /// </summary>
        private static XmlNode makeXPath(XmlDocument doc, XmlNode parent, string xpath)
        {
            // grab the next node name in the xpath; or return parent if empty
            var partsOfXPath = xpath.Trim('/').Split('/');
            var nextNodeInXPath = partsOfXPath.First();
            if (string.IsNullOrEmpty(nextNodeInXPath))
                return parent;

            // get or create the node from the name
            var node = parent.SelectSingleNode(nextNodeInXPath);
            if (node == null)
                node = parent.AppendChild(doc.CreateElement(nextNodeInXPath));

            // rejoin the remainder of the array as an xpath expression and recurse
            var rest = String.Join("/", partsOfXPath.Skip(1).ToArray());
            return makeXPath(doc, node, rest);
        }

        /// <summary>
        /// Sends a placeholder label request under the tenant's configured username. It returns the
        /// request and response when the call succeeds, and null otherwise.
        /// </summary>
        private static async Task<PlaceHolder> RequestPlaceHolderAsync()
        {
            var cytarixClient = new CytarixClient();
            var settings = AppSettings.TenantApiSettings;
            var placeHolderRequestXml = new PlaceHolderLabel { Username = settings.Username }.GetXmlRequest();

            var webResponse = await cytarixClient.XmlServiceAsync(placeHolderRequestXml);
            if (webResponse.Successful)
            {
                return new PlaceHolder
                {
                    PlaceHolderXmlRequest = placeHolderRequestXml,
                    PlaceHolderXmlResponse = webResponse.Content
                };
            }

            return null;
        }
    }
}
