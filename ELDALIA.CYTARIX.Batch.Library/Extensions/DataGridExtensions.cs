/*
 * Loads a DataGrid from the SQLite table named after T. It can load all rows, rows whose Enabled
 * text is "True" or "False", or child rows whose foreign key column equals an ID. Each call opens
 * and disposes its own Database.
 */
using ELDALIA.CYTARIX.Batch.Sqlite;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class DataGridExtensions
    {
        public static void ItemsSource<T>(this System.Windows.Controls.DataGrid ctrl) where T : class, new()
        {
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                var sql = "SELECT * FROM " + (new T()).GetType().Name;
                ctrl.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }
        public static void ItemsSource<T>(this System.Windows.Controls.DataGrid ctrl, bool enabled) where T : class, new()
        {
            var enableStr = "True";
            if (!enabled) enableStr = "False";

            using (var db = new Database(AppSettings.SqliteDBPath))
            {

                var sql = "SELECT * FROM " + (new T()).GetType().Name + " Where Enabled = '" + enableStr + "'";
                ctrl.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }
        public static void ItemsSource<T>(this System.Windows.Controls.DataGrid ctrl, int ID, string FK, string columnsToSelect = "*") where T : class, new()
        {
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                // ID is compared as quoted text, so FK "ParentID" with ID 7 gives Where ParentID =
                // '7'. columnsToSelect goes in as written, so "ID, Name" reads just those two
                // columns.
                var sql = $"SELECT {columnsToSelect} FROM {(new T()).GetType().Name} Where {FK} = '{ID}'";
                ctrl.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }
    }
}
