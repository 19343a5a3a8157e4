/*
 * Reads one row of T's table by ID, and divides a number by the int it extends.
 */
using ELDALIA.CYTARIX.Batch.Sqlite;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class IntExtensions
    {


        public static T GetRecordByID<T>(this int source) where T : class, new()
        {
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                var tableNameType = new T().GetType();
                var sql = $"SELECT * FROM {tableNameType.Name} Where ID = {source}";
                return db.ExecuteQuerySingleResult<T>(sql);
            }
        }

        public static double DivideBy(this int source, int divideBy)
        {
            // The source is the divisor: 4.DivideBy(2) gives 2 / 4.0 = 0.5. Because the division
            // is done in double, a source of 0 gives infinity, or NaN for 0 over 0, instead of
            // throwing.
            return (divideBy / (double)source);
        }

    }
}
