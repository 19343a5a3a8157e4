/*
 * Turns a finished run into files in the job's export folder. ExportToCsv writes the ExportTable
 * as one CSV file. ExportXmls gathers the records' XML responses under a Responses root, one file
 * for each value of a grouping node read from each record's request. Both build file paths through
 * ExportPath and report progress through the optional ProgressUpdater callback. Any exception
 * replaces Status with an incomplete status that carries it.
 */
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace ELDALIA.CYTARIX.Batch.Library.Helpers
{
    /// <summary>
    /// Writes a run's results into the job's export folder. Failures are recorded on the returned
    /// details' Status rather than thrown.
    /// </summary>
    public static class Exporter
    {
        /// <summary>
        /// Writes ExportTable as CSV to FilePath + FileName, with a header line when
        /// HasColumnHeaders is "True".
        /// </summary>
        public static ExecutionDetails ExportToCsv(ExecutionDetails executionDetails)
        {
            try
            {
                var export = executionDetails.BatchJob.JobExports;
                var table = executionDetails.ExportTable;
                var csv = new StringBuilder();
                // The flag is compared as text, so only exactly "True" writes the header line.
                if (export.HasColumnHeaders == "True")
                    csv.AppendLine(string.Join(",", table.Columns.Cast<DataColumn>().Select(c => CsvField(c.ColumnName))));
                foreach (DataRow row in table.Rows)
                    csv.AppendLine(string.Join(",", row.ItemArray.Select(v => CsvField(Convert.ToString(v)))));

                executionDetails.ProgressUpdater?.Invoke("Exporting CSV Document");
                // The file name is split so a timestamp lands before the extension: "out.csv" with
                // AppendDateTime "True" becomes out_<timestamp>.csv. The whole text is built in
                // memory first, so nothing is written if a value fails to convert.
                File.WriteAllText(ExportPath(export.FilePath, Path.GetFileNameWithoutExtension(export.FileName), Path.GetExtension(export.FileName), export.AppendDateTime), csv.ToString());
                executionDetails.Status = new ExecutionStatus { IsComplete = true };
            }
            catch (Exception ex)
            {
                executionDetails.Status = new ExecutionStatus { IsComplete = false, Exception = ex };
            }
            return executionDetails;
        }

        /// <summary>
        /// Writes the XML responses into FilePath, one file for each value of the request node
        /// named by ExportXMlGroupingColumn.
        /// </summary>
        public static ExecutionDetails ExportXmls(ExecutionDetails executionDetails)
        {
            try
            {
                var export = executionDetails.BatchJob.JobExports;
                // Records without a response are left out. Sorting by DataSourceIndex before
                // grouping keeps each file in source order, because GroupBy keeps element order
                // within a group and orders groups by first appearance.
                var groups = executionDetails.ProcessedRecords
                    .Where(r => r.XmlResponse != null)
                    .OrderBy(r => r.DataSourceIndex)
                    .GroupBy(r => GroupingValue(r.XmlRequest, export.ExportXMlGroupingColumn));

                foreach (var group in groups)
                {
                    executionDetails.ProgressUpdater?.Invoke($"Exporting XML Documents - {group.Key}");
                    var doc = new XmlDocument();
                    var root = doc.AppendChild(doc.CreateElement("Responses"));
                    foreach (var record in group)
                    {
                        var response = new XmlDocument();
                        // A response that is not well-formed XML throws here and ends the export,
                        // while files for earlier groups are already written.
                        response.LoadXml(record.XmlResponse);
                        root.AppendChild(doc.ImportNode(response.DocumentElement, true));
                    }
                    // Characters not allowed in file names become underscores, so a key "A/B"
                    // gives "A_B". An empty key leaves the name ending in the underscore, as in
                    // report_.xml.
                    var safeName = string.Concat(group.Key.Select(c => Path.GetInvalidFileNameChars().Contains(c) ? '_' : c));
                    doc.Save(ExportPath(export.FilePath, Path.GetFileNameWithoutExtension(export.FileName) + "_" + safeName, ".xml", export.AppendDateTime));
                }
                executionDetails.Status = new ExecutionStatus { IsComplete = true };
            }
            catch (Exception ex)
            {
                executionDetails.Status = new ExecutionStatus { IsComplete = false, Exception = ex };
            }
            return executionDetails;
        }

        private static string GroupingValue(string xmlRequest, string nodeName)
        {
            // With no grouping node set, every record gets the empty key, so all responses go to
            // one file.
            if (!nodeName.IsNotNullorEmpty())
                return string.Empty;
            var request = new XmlDocument();
            request.LoadXml(xmlRequest);
            // The first element with that name anywhere in the request supplies the key, and its
            // InnerText includes the text of any child nodes.
            return request.SelectSingleNode("//" + nodeName)?.InnerText ?? string.Empty;
        }

        /// <summary>
        /// Adds the date and time to the file name when appendDateTime is "True".
        /// </summary>
        private static string ExportPath(string folder, string name, string extension, string appendDateTime)
        {
            if (appendDateTime == "True")
                name += "_" + DateTime.Now.WindowsSafe();
            return Path.Combine(folder, name + extension);
        }

        private static string CsvField(string value)
        {
            // Fields are quoted only when they hold a comma, a quote or a line break, and inner
            // quotes are doubled: He said "hi" becomes "He said ""hi""".
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }
    }
}
