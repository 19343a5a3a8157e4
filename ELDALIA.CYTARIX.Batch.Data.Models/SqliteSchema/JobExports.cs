/*
 * Holds one job's export settings: the job and schema IDs, file path and name, a grouping column
 * and notification emails, plus options for headers, appended date-time, XML, CSV, notification
 * and labels, each kept as a string rather than a boolean.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class JobExports
    {
        public int ID { get; set; }
        public int JobID { get; set; }
        public string ExportNotRequired { get; set; }
        public int SchemaID { get; set; }
        public string FilePath { get; set; }
        public string HasColumnHeaders { get; set; }
        public string FileName { get; set; }
        public string AppendDateTime { get; set; }
        public string ExportXMls { get; set; }
        public string ExportXMlGroupingColumn { get; set; }
        public string ExportCSV { get; set; }
        public string ExportNotification { get; set; }
        public string NotificationEmails { get; set; }
        public string ExportLabels { get; set; }
    }
}
