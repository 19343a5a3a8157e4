/*
 * Pairs an ID with a file type name, and ToString returns that name.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class JobFileTypes
    {
        public int ID { get; set; }
        public string FileType { get; set; }

        public override string ToString()
        {
            return this.FileType;
        }
    }
}
