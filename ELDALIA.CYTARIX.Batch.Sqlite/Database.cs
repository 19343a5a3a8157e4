/*
 * Gives file-based access to one SQLite database identified only by DBPath. Every query and
 * command method first calls Exists and, if the file is missing, builds it with
 * CreateDatabaseAndSchema, which runs CreateSchema. Each call then opens its own connection, runs
 * the SQL, and closes the connection before returning. Results come back as objects filled by
 * reflection through ConvertColumnText, as a DataTable, or as a scalar. Exists also creates the
 * file's folder when the file is missing, and CreateDatabaseAndSchema depends on that side effect.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;

namespace ELDALIA.CYTARIX.Batch.Sqlite
{
    public class Database : IDisposable
    {
        /// <summary>
        /// The only state the class keeps; no connection is held between calls.
        /// </summary>
        public string DBPath { get; }
        public Database(string dbPath)
        {
            DBPath = dbPath;
        }

        /// <summary>
        /// Returns true only when the file is present. Otherwise it creates the folder by removing
        /// the literal "\CytarixBatchDB.sqlite" from the path, for example
        /// "C:\Data\CytarixBatchDB.sqlite" gives "C:\Data". The removal is case-sensitive and
        /// applies to every occurrence.
        /// </summary>
        public bool Exists()
        {
            if (File.Exists(DBPath))
            {
                return true;
            }
            else
            {
                //Check if directory to file exists
                if (!Directory.Exists(DBPath.Replace("\\CytarixBatchDB.sqlite", "")))
                {
                    //Create directory if not
                    Directory.CreateDirectory(DBPath.Replace("\\CytarixBatchDB.sqlite", ""));
                }
            }
            // False with the folder now in place lets the caller go on to create the file there.
            return false;
        }

        /// <summary>
        /// Deleting first is what lets CreateDatabaseAndSchema succeed, because CreateSchema's
        /// statements fail on tables that already exist. All stored rows are lost and the default
        /// rows are written again.
        /// </summary>
        public void RecreateDB()
        {
            if (File.Exists(DBPath))
            {
                File.Delete(DBPath);
            }

            CreateDatabaseAndSchema();
        }

        public bool CreateDatabaseAndSchema()
        {
            // Called for its folder-creating side effect; the boolean it returns is ignored.
            Exists();
            // Makes the empty database file that the connection below opens.
            SQLiteConnection.CreateFile(DBPath);
            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();
                // CreateSchema does all its work in its constructor, so the connection must
                // already be open here.
                new CreateSchema(cnn);
            }

            // Always true; any failure surfaces as an exception instead.
            return true;
        }
        
        /// <summary>
        /// Returns a new T even when no rows come back, with every property at whatever T's
        /// constructor gave it. If several rows match, each row overwrites the previous one, so the
        /// last row's values remain.
        /// </summary>
        public T ExecuteQuerySingleResult<T>(string sql) where T : class, new()
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            T item = new T();
            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);

                using (var reader = mycommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // For each row, every public property is compared with every column, so
                        // the work per row is properties times columns.
                        foreach (var prop in item.GetType().GetProperties())
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                // A property whose name contains "Bool" anywhere is never filled
                                // from a column and keeps its constructed value.
                                if (prop.Name.Contains("Bool") == false)
                                {
                                    var columnName = reader.GetName(i);
                                    // Matching uses exact, case-sensitive name equality. A
                                    // property with no same-named column is left untouched, and a
                                    // column with no matching property is ignored.
                                    if (prop.Name == columnName)
                                    {
                                        // A NULL column's ToString gives "", which
                                        // ConvertColumnText maps to null. For example, text "7"
                                        // into an int property becomes 7.
                                        prop.SetValue(item, ConvertColumnText(reader[prop.Name].ToString(), prop.PropertyType), null);
                                    }
                                }
                            }
                        }
                    }
                    reader.Close();
                }
            }
            return item;
        }

        /// <summary>
        /// Same mapping as the overload above; the given parameter objects are added to this
        /// command's collection before it runs.
        /// </summary>
        public T ExecuteQuerySingleResult<T>(string sql, List<SQLiteParameter> parameters) where T : class, new()
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            T item = new T();
            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);

                foreach (var param in parameters)
                {
                    mycommand.Parameters.Add(param);
                }

                using (var reader = mycommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        foreach (var prop in item.GetType().GetProperties())
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (prop.Name.Contains("Bool") == false)
                                {
                                    var columnName = reader.GetName(i);
                                    if (prop.Name == columnName)
                                    {
                                        prop.SetValue(item, ConvertColumnText(reader[prop.Name].ToString(), prop.PropertyType), null);
                                    }
                                }
                            }
                        }
                    }
                    reader.Close();
                }
            }
            return item;
        }

        /// <summary>
        /// Creates a fresh T for each row with the same name-based mapping, so a query with no rows
        /// yields an empty list rather than null.
        /// </summary>
        public List<T> ExecuteQuery<T>(string sql) where T : class, new()
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            var items = new List<T>();
            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);

                using (var reader = mycommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // A new instance per row keeps values from one row out of the next.
                        T item = new T();
                        foreach (var prop in item.GetType().GetProperties())
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (prop.Name.Contains("Bool") == false)
                                {
                                    var columnName = reader.GetName(i);
                                    if (prop.Name == columnName)
                                    {
                                        // A nullable int such as XmlSchemaDefinitionID reads a NULL column as null.
                                        prop.SetValue(item, ConvertColumnText(reader[prop.Name].ToString(), prop.PropertyType), null);
                                    }
                                }
                            }
                        }
                        items.Add(item);
                    }
                    reader.Close();
                }
            }

            return items;
        }

        /// <summary>
        /// Parameterised form of the list mapping.
        /// </summary>
        public List<T> ExecuteQuery<T>(string sql, List<SQLiteParameter> parameters) where T : class, new()
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            var items = new List<T>();
            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);

                foreach (var param in parameters)
                {
                    mycommand.Parameters.Add(param);
                }

                using (var reader = mycommand.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        T item = new T();
                        foreach (var prop in item.GetType().GetProperties())
                        {
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                if (prop.Name.Contains("Bool") == false)
                                {
                                    var columnName = reader.GetName(i);
                                    if (prop.Name == columnName)
                                    {
                                        prop.SetValue(item, ConvertColumnText(reader[prop.Name].ToString(), prop.PropertyType), null);
                                    }
                                }
                            }
                        }
                        items.Add(item);
                    }
                    reader.Close();
                }
            }

            return items;
        }

        /// <summary>
        /// Loads every row into a new DataTable whose columns come from the reader. BeginLoadData
        /// and EndLoadData suspend notifications, index upkeep and constraints while the rows are
        /// added.
        /// </summary>
        public DataTable ExecuteQuery(string sql)
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            var dataTable = new DataTable();
            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);

                using (var reader = mycommand.ExecuteReader())
                {
                    dataTable.BeginLoadData();
                    dataTable.Load(reader);
                    dataTable.EndLoadData();
                    reader.Close();
                }
            }

            return dataTable;
        }

        public DataTable ExecuteQuery(string sql, List<SQLiteParameter> parameters)
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            var dataTable = new DataTable();
            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);

                foreach (var param in parameters)
                {
                    mycommand.Parameters.Add(param);
                }

                using (var reader = mycommand.ExecuteReader())
                {
                    dataTable.BeginLoadData();
                    dataTable.Load(reader);
                    dataTable.EndLoadData();
                    reader.Close();
                }
            }

            return dataTable;
        }
        
        public void ExecuteNonQuery(string sql)
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);
                mycommand.ExecuteNonQuery();
            }
        }

        public void ExecuteParametrizedNonquery(string sql, List<KeyValuePair<string, object>> parameters)
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);

                // Parameters are attached in list order; for named parameters only the names
                // matter.
                parameters.ForEach(p => mycommand.Parameters.AddWithValue(p.Key, p.Value));

                mycommand.ExecuteNonQuery();
            }
        }

        public void ExecuteNonQuery(string sql, List<SQLiteParameter> parameters)
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);

                foreach (var param in parameters)
                {
                    mycommand.Parameters.Add(param);
                }

                mycommand.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Follows ADO.NET rules: the first column of the first row is returned, null when there
        /// are no rows, and DBNull when that value is NULL.
        /// </summary>
        public object ExecuteScalar(string sql)
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);
                return mycommand.ExecuteScalar();
            }
        }

        public object ExecuteScalar(string sql, List<SQLiteParameter> parameters)
        {
            if (!Exists())
            {
                CreateDatabaseAndSchema();
            }

            using (var cnn = new SQLiteConnection($"Data Source={DBPath}"))
            {
                cnn.Open();

                var mycommand = new SQLiteCommand(sql, cnn);

                foreach (var param in parameters)
                {
                    mycommand.Parameters.Add(param);
                }

                return mycommand.ExecuteScalar();
            }
        }

        /// <summary>
        /// Converts a column's text to the property type; a nullable property takes the type it
        /// wraps. A NULL column (empty text) leaves any property but a string null or at its
        /// default.
        /// </summary>
        private static object ConvertColumnText(string value, Type propertyType)
        {
            // An int? property is converted as int. For example, "42" becomes 42, and "" becomes
            // null for int? but stays "" for a string property.
            var type = Nullable.GetUnderlyingType(propertyType) ?? propertyType;
            // Convert.ChangeType parses with the current culture, and string to bool accepts only
            // text such as "True" or "False".
            return value == "" && type != typeof(string) ? null : Convert.ChangeType(value, type);
        }

        /// <summary>
        /// Nothing to release, since each method opens and closes its own connection.
        /// </summary>
        public void Dispose()
        {

        }
    }
}
