/*
 * Fills a WPF TreeView's ItemsSource from the SQLite database at AppSettings.SqliteDBPath, reading
 * the table named after the row type T. Each overload opens its own Database, builds a SELECT and
 * runs it through ExecuteQuery<T> inside a using block. The foreign-key overloads pass the column
 * name through ColumnName<T> first. Two of them sort and group the rows in memory into
 * GroupedResult lists, and the last also copies each row into an XmlNodeDefinition by reflection.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.ResultGroupings;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Sqlite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class TreeviewExtensions
    {
        /// <summary>
        /// Maps a caller-supplied name to a public property name declared on T, ignoring case, so
        /// only names that exist on T appear in the SQL text; any other name throws
        /// ArgumentException. Example: if T declares SchemaID, "schemaid" returns "SchemaID".
        /// </summary>
        private static string ColumnName<T>(string name)
        {
            var property = typeof(T).GetProperties().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase));
            if (property == null)
            {
                throw new ArgumentException("Unknown column: " + name, nameof(name));
            }
            return property.Name;
        }
        public static void ItemsSource<T>(this System.Windows.Controls.TreeView ctrl) where T : class, new()
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                // The table name is the runtime type name of a new T, which is why T needs a
                // parameterless constructor.
                string sql = "SELECT * FROM " + new T().GetType().Name;
                ctrl.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }

        public static void ItemsSource<T> (this System.Windows.Controls.TreeView ctrl, bool enabled) where T : class, new()
        {
            // The flag is written into the SQL as the literal text 'True' or 'False', so rows
            // match only when Enabled compares equal to that text.
            string sIsEnabled = "True";
            if (enabled == false)
            {
                sIsEnabled = "False";
            }

            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = "SELECT * FROM " + new T().GetType().Name + " Where Enabled = '" + sIsEnabled + "'";
                ctrl.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }

        public static void ItemsSource<T>(this System.Windows.Controls.TreeView ctrl, int ID, string FK, string columnsToSelect = "*") where T : class, new()
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                // Example: for T named Schema with a ParentID property, FK "parentid" and ID 7
                // give SELECT * FROM Schema Where ParentID = '7'.
                string sql = String.Format("SELECT {0} FROM {1} Where {2} = '{3}'", columnsToSelect, new T().GetType().Name, ColumnName<T>(FK), ID);
                ctrl.ItemsSource = db.ExecuteQuery<T>(sql);
            }
        }
        public static void ItemsSource<T>(this System.Windows.Controls.TreeView ctrl, int ID, string FK, Func<T, object> orderBy, Func<T, object> groupBy, string columnsToSelect = "*") where T : class, new()
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = String.Format("SELECT * FROM {0} Where {1} = '{2}'", new T().GetType().Name, ColumnName<T>(FK), ID);

                // Sorting comes before grouping, and GroupBy keeps groups in the order their keys
                // first appear and keeps row order inside each group, so both the groups and their
                // items follow orderBy.
                var query = db.ExecuteQuery<T>(sql).OrderBy(orderBy).GroupBy(groupBy);

                GroupedResults<T> groupResults = new GroupedResults<T>();
                List<GroupedResult<T>> itemList = new List<GroupedResult<T>>();

                foreach (var item in query)
                {
                    itemList.Add(new GroupedResult<T>()
                    {
                        GroupName = item.Key.ToString(),
                        Items = item.AsEnumerable().ToList()
                    });
                }

                groupResults.Groups = itemList;
                // The tree binds to the list of groups itself, not to the GroupedResults wrapper.
                ctrl.ItemsSource = groupResults.Groups;
            }
        }

        public static void ItemsSource<T> (this System.Windows.Controls.TreeView ctrl, int ID, string FK, Func<T, object> orderBy, Func<T, object> orderByDesc, Func<T, object> groupBy, List<ImportColumnNames> importDataColumns) where T : class, new()
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = String.Format("SELECT * FROM {0} Where {1} = '{2}'", new T().GetType().Name, ColumnName<T>(FK), ID);

                // The descending sort becomes the primary order. Because LINQ sorts are stable,
                // the ascending orderBy order survives only among rows whose orderByDesc keys are
                // equal.
                var query = db.ExecuteQuery<T>(sql).OrderBy(orderBy).OrderByDescending(orderByDesc).GroupBy(groupBy);

                List<GroupedResult<T>> itemList = new List<GroupedResult<T>>();

                foreach (var item in query)
                {
                    itemList.Add(new GroupedResult<T>()
                    {
                        GroupName = item.Key.ToString(),
                        Items = item.AsEnumerable().ToList()
                    });
                }


                GroupedResults<XmlNodeDefinition> groupResults = new GroupedResults<XmlNodeDefinition>();
                List<GroupedResult<XmlNodeDefinition>> itemListToReturn = new List<GroupedResult<XmlNodeDefinition>>();

                foreach (var record in itemList)
                {
                    GroupedResult<XmlNodeDefinition> newResult = new GroupedResult<XmlNodeDefinition>();
                    newResult.GroupName = record.GroupName;
                    List<XmlNodeDefinition> nodes = new List<XmlNodeDefinition>();
                    foreach (T item in record.Items)
                    {
                        // T must expose all of the public properties read below, each with a
                        // non-null value, or this throws. ID and SchemaID must also parse as int.
                        // Every node gets the same importDataColumns list instance.
                        nodes.Add(new XmlNodeDefinition
                        {
                            DataType = item.GetType().GetProperty("DataType").GetValue(item, null).ToString(),
                            Description = item.GetType().GetProperty("Description").GetValue(item, null).ToString(),
                            ID = int.Parse(item.GetType().GetProperty("ID").GetValue(item, null).ToString()),
                            NodeDisplayName = item.GetType().GetProperty("NodeDisplayName").GetValue(item, null).ToString(),
                            NodeName = item.GetType().GetProperty("NodeName").GetValue(item, null).ToString(),
                            ParentNodeName = item.GetType().GetProperty("ParentNodeName").GetValue(item, null).ToString(),
                            Required = item.GetType().GetProperty("Required").GetValue(item, null).ToString(),
                            SchemaID = int.Parse(item.GetType().GetProperty("SchemaID").GetValue(item, null).ToString()),
                            XPath = item.GetType().GetProperty("XPath").GetValue(item, null).ToString(),
                            Hidden = item.GetType().GetProperty("Hidden").GetValue(item, null).ToString(),
                            ImportColumnNames = importDataColumns
                        });
                    }
                    newResult.Items = nodes;
                    itemListToReturn.Add(newResult);
                }

                groupResults.Groups = itemListToReturn;
                // As in the simpler grouped overload, the list of groups is bound directly.
                ctrl.ItemsSource = groupResults.Groups;
            }
        }
    }
}
