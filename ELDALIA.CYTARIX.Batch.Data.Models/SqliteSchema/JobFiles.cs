/*
 * Describes a job's input file: its name and path, the file type and delimiter each as an ID plus
 * text, an extra delimiter string and an int header flag.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class JobFiles
    {
        public int ID { get; set; }
        public int JobID { get; set; }
        public string FileName { get; set; }
        public string FilePath { get; set; }
        public int FileTypeID { get; set; }
        public string FileType { get; set; }
        public int HasColumnHeaders { get; set; }
        public int FileDelimitorID { get; set; }
        public string FileDelimitor { get; set; }
        public string OtherDelimitor { get; set; }
    }
}
