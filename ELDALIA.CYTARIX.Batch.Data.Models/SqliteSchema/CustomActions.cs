/*
 * Describes one custom action by name, type, purpose and DLL file name; ToString returns
 * ActionName, so string formatting shows that name.
 */
namespace ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema
{
    public class CustomActions
    {
        public int ID { get; set; }
        public string ActionName { get; set; }
        public string ActionType { get; set; }
        public string Purpose { get; set; }
        public string DLLFileName { get; set; }

        public override string ToString()
        {
            return this.ActionName;
        }
    }
}
