/*
 * Holds one export mapping as three strings with plain backing fields, and raises no change event,
 * unlike JobExportMappings.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models
{
    public class JobExportMappingDG
    {
        string fromXML;
        string columnName;
        string columnData;

        public string FromXML { get => fromXML; set => fromXML = value; }
        public string ColumnName { get => columnName; set => columnName = value; }
        public string ColumnData { get => columnData; set => columnData = value; }
    }
}
