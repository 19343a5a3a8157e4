/*
 * Pairs an ID with delimiter text; ToString returns that text, which may be null.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class JobFileTypeDelimitors
    {
        public int ID { get; set; }
        public string Delimitor { get; set; }

        public override string ToString()
        {
            return this.Delimitor;
        }
    }
}
