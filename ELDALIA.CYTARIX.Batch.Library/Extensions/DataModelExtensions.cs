using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class DataTimeExtensions
    {
        /// <summary>
        /// Builds a timestamp with dots and an underscore so it can be used in file names, as
        /// MM.dd.yyyy_HH.mm.ss. For example, 5 Mar 2024 at 09:07:03 gives "03.05.2024_09.07.03".
        /// </summary>
        public static string WindowsSafe(this DateTime source)
        {

            var formatDate = source;
            var mMonth = formatDate.Month.ToString().Length > 1 ? formatDate.Month.ToString() : $"0{formatDate.Month.ToString()}";
            var dDay = formatDate.Day.ToString().Length > 1 ? formatDate.Day.ToString() : $"0{formatDate.Day.ToString()}";
            var hHour = formatDate.Hour.ToString().Length > 1 ? formatDate.Hour.ToString() : $"0{formatDate.Hour.ToString()}";
            var mMinute = formatDate.Minute.ToString().Length > 1 ? formatDate.Minute.ToString() : $"0{formatDate.Minute.ToString()}";
            var sSecond = formatDate.Second.ToString().Length > 1 ? formatDate.Second.ToString() : $"0{formatDate.Second.ToString()}";
            return $"{mMonth}.{dDay}.{formatDate.Year}_{hHour}.{mMinute}.{sSecond}";

        }

    }

    public static class IntExtensions
    {


        /// <summary>
        /// The table name is the type's simple name, so each model class must match its SQLite
        /// table.
        /// </summary>
        public static T GetRecordByID<T>(this int source) where T : class, new()
        {
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                var tableNameType = new T().GetType();
                var sql = $"SELECT * FROM {tableNameType.Name} Where ID = {source}";
                return db.ExecuteQuerySingleResult<T>(sql);
            }
        }

        /// <summary>
        /// This returns divideBy divided by source, not the other way round; for example,
        /// 4.DivideBy(1) gives 0.25. A source of 0 gives Infinity or NaN rather than an exception.
        /// </summary>
        public static double DivideBy(this int source, int divideBy)
        {
            return (divideBy / (double)source);
        }

    }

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
                // The property is compared as text, so only a case-insensitive "true" checks the
                // box. A missing row or property throws.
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
                var sql = $"SELECT * FROM {(new T()).GetType().Name} WHERE {FKID} ='{FKvalue}'";
                comboBox.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }

        /// <summary>
        /// Adds a prompt entry with ID 0 and selects it. Sorting by ID puts it first only when
        /// every real ID is positive.
        /// </summary>
        public static void ItemsSource<T>(this System.Windows.Controls.ComboBox comboBox, string displayProperty, string SelectOneText) where T : class, new()
        {
            using (var db = new Database(AppSettings.SqliteDBPath))
            {
                var sql = "SELECT * FROM " + (new T()).GetType().Name;
                var data = db.ExecuteQuery<T>(sql);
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

                comboBox.ItemsSource = data.OrderBy(x => x.GetType().GetProperty("ID").GetValue(x));
                comboBox.SelectedItem = comboBox.Items[0];
            }
        }
        public static void ItemsSource<T>(this System.Windows.Controls.ComboBox comboBox, bool enabled) where T : class, new()
        {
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

                // Boolean flags are stored as the text 'True' or 'False', so the comparison is
                // done on text.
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

                // Anything other than 'True', apart from NULL, which fails the comparison in SQL,
                // counts as a response.
                var sql = "SELECT * FROM " + (new T()).GetType().Name + " Where Enabled = '" + enableStr + "' and IsRequest<>'True'";
                comboBox.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }
    }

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
                // The ID is compared as text in quotes; SQLite type affinity lets this match
                // integer columns.
                var sql = $"SELECT {columnsToSelect} FROM {(new T()).GetType().Name} Where {FK} = '{ID}'";
                ctrl.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }
    }
}
