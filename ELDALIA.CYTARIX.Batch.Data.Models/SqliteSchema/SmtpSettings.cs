/*
 * Holds Server, Port, User, Pass and SendFromEmail as strings; Port stays text and is not parsed
 * into a number here.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class SmtpSettings
    {
        public int ID { get; set; }
        public string Server { get; set; }
        public string Port { get; set; }
        public string User { get; set; }
        public string Pass { get; set; }
        public string SendFromEmail { get; set; }
    }
}
