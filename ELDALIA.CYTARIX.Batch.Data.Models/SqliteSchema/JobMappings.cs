/*
 * Ties a job, schema and node ID to a value, with IsFileImportData as a string flag.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class JobMappings
    {
        public int ID { get; set; }
        public int JobID { get; set; }
        public int SchemaID { get; set; }
        public int CytarixXmlNodeID { get; set; }
        public string Value { get; set; }
        public string IsFileImportData { get; set; }
    }
}
