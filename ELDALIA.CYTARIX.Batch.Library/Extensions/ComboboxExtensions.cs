/*
 * Fills combo boxes from the SQLite table named after type T. A call loads every row, rows
 * matching a foreign key, rows with a given Enabled value, or rows split on IsRequest. Each call
 * opens its own Database on AppSettings.SqliteDBPath and disposes it as soon as ItemsSource is
 * set, so the list keeps whatever ExecuteQuery returned after the connection is gone. One overload
 * also adds a "Select" prompt row and selects it.
 */
using ELDALIA.CYTARIX.Batch.Sqlite;
using System.Linq;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class ComboboxExtensions
    {
        public static void ItemsSource<T>(this System.Windows.Controls.ComboBox comboBox) where T : class, new()
        {
            using (var db = new Database(AppSettings.SqliteDBPath))
            {

                var sql = "SELECT * FROM " + (new T()).GetType().Name;
                comboBox.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }

        public static void ItemsSource<T>(this System.Windows.Controls.ComboBox comboBox, string FKID, int FKvalue) where T : class, new()
        {
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                // FKID goes into the SQL as a column name and FKvalue as quoted text, so FKID
                // "ParentID" with 5 gives WHERE ParentID ='5'.
                var sql = $"SELECT * FROM {(new T()).GetType().Name} WHERE {FKID} ='{FKvalue}'";
                comboBox.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }

        public static void ItemsSource<T>(this System.Windows.Controls.ComboBox comboBox, string displayProperty, string SelectOneText) where T : class, new()
        {
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                var sql = "SELECT * FROM " + (new T()).GetType().Name;
                var data = db.ExecuteQuery<T>(sql);
                // A blank T stands for the prompt row. Its ID is set to 0 and its display property
                // to the prompt text, so SelectOneText "Job" gives "-- Select Job --". SetValue
                // needs an int ID property and a string display property, or it throws.
                var errorLine = new T();
                var errorLineProperties = errorLine.GetType().GetProperties();
                foreach (var prop in errorLineProperties)
                {
                    if (prop.Name == "ID")
                        prop.SetValue(errorLine, 0);

                    if (prop.Name == displayProperty)
                        prop.SetValue(errorLine, "-- Select " + SelectOneText + " --");
                }
                data.Add(errorLine);

                // Sorting on the boxed ID values puts the prompt (ID 0) first as long as stored
                // IDs are positive, which is why Items[0] selects it.
                comboBox.ItemsSource = data.OrderBy(x => x.GetType().GetProperty("ID").GetValue(x));
                comboBox.SelectedItem = comboBox.Items[0];
            }
        }
        public static void ItemsSource<T>(this System.Windows.Controls.ComboBox comboBox, bool enabled) where T : class, new()
        {
            // Enabled is compared as text, so rows must store exactly "True" or "False".
            var enableStr = "True";
            if (!enabled) enableStr = "False";

            using (var db = new Database(AppSettings.SqliteDBPath))
            {

                var sql = "SELECT * FROM " + (new T()).GetType().Name + " Where Enabled = '" + enableStr + "' ";
                comboBox.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }

        public static void ItemsSourceIsRequest<T>(this System.Windows.Controls.ComboBox comboBox, bool enabled) where T : class, new()
        {
            var enableStr = "True";
            if (!enabled) enableStr = "False";

            using (var db = new Database(AppSettings.SqliteDBPath))
            {

                // Only rows whose IsRequest is the text "True" count as requests.
                var sql = "SELECT * FROM " + (new T()).GetType().Name + " Where Enabled = '" + enableStr + "' and IsRequest='True'";
                comboBox.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }

        public static void ItemsSourceIsResponse<T>(this System.Windows.Controls.ComboBox comboBox, bool enabled) where T : class, new()
        {
            var enableStr = "True";
            if (!enabled) enableStr = "False";

            using (var db = new Database(AppSettings.SqliteDBPath))
            {

                // Responses are the rest, any IsRequest other than "True". A NULL IsRequest
                // matches neither this query nor the request query, since a comparison with NULL
                // is never true in SQL.
                var sql = "SELECT * FROM " + (new T()).GetType().Name + " Where Enabled = '" + enableStr + "' and IsRequest<>'True'";
                comboBox.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }
    }
}
