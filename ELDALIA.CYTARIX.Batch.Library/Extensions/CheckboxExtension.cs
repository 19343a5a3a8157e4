/*
 * Ticks a check box from one stored row. The table is named after type T and the row is found by
 * ID with a bound parameter. The box is ticked only when the chosen property's text reads "true"
 * in any letter case, so both a bool property and a "True" text column work.
 */
using ELDALIA.CYTARIX.Batch.Sqlite;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class CheckboxExtension
    {
        public static void IsChecked<T>(this System.Windows.Controls.CheckBox ctrl, int ID, string propToUse = "Enabled") where T : class, new()
        {
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                var sql = "SELECT * FROM " + (new T()).GetType().Name + " Where ID=@ID";
                var parameters = new List<SQLiteParameter>() {
                    new SQLiteParameter() { ParameterName = "@ID", DbType = DbType.Int32, Value = ID },
                };
                var item = db.ExecuteQuerySingleResult<T>(sql, parameters);
                // If the query gives null, or the property is missing or holds null, this chain
                // throws instead of clearing the box.
                if (item.GetType().GetProperty(propToUse).GetValue(item).ToString().ToUpper() == "TRUE")
                {
                    ctrl.IsChecked = true;
                }
                else
                {
                    ctrl.IsChecked = false;
                }
            }

        }
    }
}
