/*
 * Gives one named column of a job its fixed width as an int.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class JobFixedWidthColumns
    {
        public int ID { get; set; }
        public int JobID { get; set; }
        public string ColumnName { get; set; }
        public int Width { get; set; }
    }
}
