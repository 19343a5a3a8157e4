/*
 * Holds a URL, user name and API key as plain strings, with an ID.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class CytarixApiSettings
    {
        public int ID { get; set; }
        public string URL { get; set; }
        public string Username { get; set; }
        public string ApiKey { get; set; }
    }
}
