/*
 * Holds a job's name, its creator and last modifier with their DTG text, and a RunInOrder string;
 * ToString returns Name, so formatting a Jobs object shows the name.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class Jobs
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public string CreatedBy { get; set; }
        public string CreatedDTG { get; set; }
        public string LastModifiedBy { get; set; }
        public string LastModifiedDTG { get; set; }
        public string RunInOrder { get; set; }

        public override string ToString()
        {
            return this.Name;
        }
    }
}
