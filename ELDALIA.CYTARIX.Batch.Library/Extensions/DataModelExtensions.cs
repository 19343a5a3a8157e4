/*
 * Maps model classes onto SQLite tables by reflection and builds batch jobs from those tables. The
 * generic helpers take the table name from the type name of T and the column names from its public
 * properties, leaving out ID and any property whose name ends in "Bool". Each method that queries
 * directly opens its own Database on AppSettings.SqliteDBPath and disposes it before returning.
 * GetJob combines these helpers with the lookup methods at the end, which fetch file type and
 * delimiter rows by fixed label, to assemble a BatchJob from the job, file, fixed-width, mapping
 * and export tables. The other BatchJob extensions pick a file reader from the file type and
 * delimiter, pass saves and deletes to the job repository classes, and resolve the job's schema
 * definitions and delimiter character.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.FileProcessing;
using ELDALIA.CYTARIX.Batch.Library.JobsRepository;
using ELDALIA.CYTARIX.Batch.Sqlite;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class DataModelExtensions
    {
        /// <summary>
        /// Returns the LastUpdated value of the CytarixXmlSchemas row whose ID matches this
        /// object's ID, converted to text with ToString.
        /// </summary>
        public static string GetLastUpdated(this CytarixXmlSchemas source)
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = String.Format("SELECT LastUpdated FROM CytarixXmlSchemas WHERE ID = '{0}'", source.ID);
                return db.ExecuteScalar(sql).ToString();
            }
        }

        /// <summary>
        /// Writes every non-ID, non-"Bool" property of source back to the row with the same ID,
        /// passing each value as a named $ parameter. For a class Jobs with properties ID=5, Name
        /// and Path, the statement becomes "Update Jobs SET Name = $Name,Path = $Path WHERE ID =
        /// '5'".
        /// </summary>
        public static void UpdateItem<T>(this T source) where T : class, new()
        {
            List<KeyValuePair<string, object>> paramList = new List<KeyValuePair<string, object>>{};
            // The table name comes from T, but the properties below are read from source's runtime
            // type, so both must describe the same table.
            string sql = "Update " + new T().GetType().Name + " SET ";
            string setStatement = string.Empty;

            foreach (var property in source.GetType().GetProperties())
            {
                // ID only goes into the WHERE clause. Properties ending in "Bool" are never
                // written, so they need no matching column.
                if(property.Name != "ID" && !property.Name.EndsWith("Bool"))
                {
                    var value = source.GetType().GetProperty(property.Name).GetValue(source, null);

                    // The first column gets no leading comma and every later one does, which keeps
                    // the SET list well formed.
                    if (ValidationExtensions.IsNotNullorEmpty(setStatement))
                    {
                        paramList.Add(new KeyValuePair<string, object>("$" + property.Name, value));

                        setStatement = setStatement + "," + property.Name + " = $" + property.Name;
                    }
                    else
                    {
                        paramList.Add(new KeyValuePair<string, object>("$" + property.Name, value));

                        setStatement = setStatement + property.Name + " = $" + property.Name;
                    }
                }

            }

            // The row is chosen by the ID property's value, placed in quotes. Only the SET values
            // travel as parameters.
            sql = sql + String.Format("{0} WHERE ID = '{1}'", setStatement, source.GetType().GetProperty("ID").GetValue(source, null));

            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                db.ExecuteParametrizedNonquery(sql, paramList);
            }
        }

        /// <summary>
        /// Inserts source as a new row using the same column rule as UpdateItem. Every value is
        /// written as a quoted text literal produced by Convert.ToString, with single quotes
        /// doubled. For example, O'Neil becomes 'O''Neil', and a null property becomes '' rather
        /// than NULL.
        /// </summary>
        public static void InsertItem<T>(this T source) where T : class, new()
        {
            string sql = "Insert Into " + new T().GetType().Name + " (";
            string InsertFieldStatement = string.Empty;
            string InsertValuesStatement = string.Empty;

            foreach (var property in source.GetType().GetProperties())
            {
                if(property.Name != "ID" && !property.Name.EndsWith("Bool"))
                {
                    if(ValidationExtensions.IsNotNullorEmpty(InsertFieldStatement))
                    {
                        InsertFieldStatement = InsertFieldStatement + "," + property.Name;
                        InsertValuesStatement = InsertValuesStatement + (String.Format(",'{0}'", Convert.ToString(property.GetValue(source, null)).Replace("'", "''")));
                    }
                    else
                    {
                        InsertFieldStatement = InsertFieldStatement + property.Name;
                        InsertValuesStatement = InsertValuesStatement + (String.Format("'{0}'", Convert.ToString(property.GetValue(source, null)).Replace("'", "''")));
                    }
                }
            }
            // The trailing SELECT last_insert_rowid() makes the scalar result of the batch the ID
            // SQLite gave the new row.
            sql = sql + InsertFieldStatement + ") VALUES (" + InsertValuesStatement + ");" + "SELECT last_insert_rowid();";

            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                if (!ValidationExtensions.IsNotNullorEmpty(db.ExecuteScalar(sql).ToString()))
                {
                    db.ExecuteScalar(sql);
                }
            }
        }

        /// <summary>
        /// source only selects T and none of its values are read. The row is looked up by the ID
        /// argument in the table named after T.
        /// </summary>
        public static T GetItemByID<T>(this T source, int ID) where T : class, new()
        {
            string sql = String.Format("SELECT * FROM {0} WHERE ID = '{1}'", new T().GetType().Name, ID);

            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                return db.ExecuteQuerySingleResult<T>(sql);
            }
        }

        /// <summary>
        /// Loads every row of T's table. Callers such as GetJob and GetNodeDefinitions filter the
        /// result in memory.
        /// </summary>
        public static List<T> GetList<T>(this T source) where T : class, new()
        {
            var olist = new List<T>();
            string sql = "SELECT * FROM " + new T().GetType().Name;

            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                olist = db.ExecuteQuery<T>(sql);
                Logger.Debug("Getting " + new T().GetType().Name + " data from " + db.DBPath + ".");
            }

            return olist;
        }

        /// <summary>
        /// Returns the rows of T's table whose column Fkey equals Fvalue.
        /// </summary>
        public static List<T> GetListToBeDeleted<T>(this T source, string Fkey, string Fvalue) where T : class, new()
        {
            // ColumnName ensures the column really is a property of T before it is placed in the
            // SQL. Apostrophes in the value are doubled, and a null value is compared as ''.
            string sql = "SELECT * FROM " + new T().GetType().Name + " WHERE " + ColumnName<T>(Fkey) + " = '" + (Fvalue ?? string.Empty).Replace("'", "''") + "'";

            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                return db.ExecuteQuery<T>(sql);
            }
        }


        /// <summary>
        /// Resolves name to one of T's property names, ignoring case, and returns the property's
        /// own spelling. For example, "jobid" becomes "JobID" when T has a JobID property. An
        /// unknown name throws ArgumentException, so it never reaches a query.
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

        /// <summary>
        /// Deletes each item's row by its ID, running one parameterized DELETE per item over a
        /// single connection. An empty list runs no statements. The ID is read by reflection,
        /// turned into text and then parsed as Int32, so a null ID throws before its delete runs.
        /// </summary>
        public static void DeleteByID<T>(this List<T> source) where T : class, new()
        {
            var tblname = new T().GetType().Name;

            string sql = "DELETE FROM " + tblname + " WHERE ID=@ID";

            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                foreach (T item in source)
                {
                    db.ExecuteNonQuery(sql, new List<SQLiteParameter>()
                    {
                        new SQLiteParameter()
                        {
                            ParameterName = "@ID",
                            DbType = System.Data.DbType.Int32,
                            Value = Convert.ToInt32(item.GetType().GetProperty("ID").GetValue(item, null).ToString())
                        }
                    });
                }
            }
        }

        /// <summary>
        /// Assembles a complete BatchJob with all its queries on one connection. The job's row
        /// comes from Jobs and its file settings from JobFiles. Fixed-width column definitions are
        /// loaded only for fixed-width files. The field mappings come from JobMappings, and the
        /// export settings from JobExports and JobExportMappings.
        /// </summary>
        public static BatchJob GetJob(this BatchJob source, int JobID)
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = string.Format("SELECT * FROM Jobs WHERE ID={0}", JobID);
                var job = db.ExecuteQuerySingleResult<Jobs>(sql);

                string sqlFile = string.Format("SELECT * FROM JobFiles WHERE JobID={0}", JobID);
                var jobFile = db.ExecuteQuerySingleResult<JobFiles>(sqlFile);

                //See if it is fixed width
                List<FixedWidthColumnDefinition> fixwidthColumns = null;

                // Fixed-width columns are loaded only when the file type is DELIMITED and the
                // delimiter is FIXED WIDTH. Otherwise FixedWidthColumnDefinitions stays null. Each
                // of the two lookups runs its own query.
                if (jobFile.FileTypeID == new JobFileTypes().GetDelimitedType().ID && jobFile.FileDelimitorID == new JobFileTypeDelimitors().GetFixedWidthDelimitor().ID)
                {
                    // The aliases match the Name and Width members of FixedWidthColumnDefinition,
                    // so the rows can fill those objects.
                    string sqlFixedWidthColumns = string.Format("SELECT ColumnName AS Name, Width AS Width FROM JobFixedWidthColumns WHERE JobID={0}", JobID);
                    fixwidthColumns = db.ExecuteQuery<FixedWidthColumnDefinition>(sqlFixedWidthColumns);
                }

                List<MappedXmlNodes> mappedNodesWithValues = null;
                string sqlMappings = string.Format("SELECT * FROM JobMappings WHERE JobID={0}", JobID);
                mappedNodesWithValues = db.ExecuteQuery<MappedXmlNodes>(sqlMappings);

                // Loads all JobExports rows over a separate connection and keeps the first one
                // whose JobID matches. If none matches, jobExport is null.
                var jobExport = new JobExports().GetList<JobExports>().Where(x => x.JobID == JobID).FirstOrDefault();

                // The filter reads jobExport.ID for each export mapping row, so a job without a
                // JobExports row fails here whenever that table has any rows.
                List<JobExportMappings> jobExportMapping = new JobExportMappings().GetList<JobExportMappings>().Where(x => x.JobExportID == jobExport.ID).ToList();

                var batchJob = new BatchJob()
                {
                    ID = job.ID,
                    JobName = job.Name,
                    CreatedBy = job.CreatedBy,
                    CreatedDTG = job.CreatedDTG,
                    LastModifiedBy = job.LastModifiedBy,
                    LastModifiedDTG = job.LastModifiedDTG,
                    FileType = jobFile.FileType,
                    FileTypeID = jobFile.FileTypeID,
                    FileDelimitor = jobFile.FileDelimitor,
                    FileDelimitorID = jobFile.FileDelimitorID,
                    FilePathLocation = jobFile.FilePath,
                    HasHeaders = jobFile.HasColumnHeaders,
                    OtherDelimitor = jobFile.OtherDelimitor,
                    RunInOrder = job.RunInOrder,
                    FixedWidthColumnDefinitions = fixwidthColumns,
                    MappedNodesWithValue = mappedNodesWithValues,
                    JobExports = jobExport,
                    JobExportMappings = jobExportMapping,
                };
                return batchJob;
            }
        }

        /// <summary>
        /// Counts the source records with the same reader choice that XmlHelper.ExtractFileData
        /// uses. The Excel file type is checked first, so an Excel job is never counted as fixed
        /// width. After that, the FIXED WIDTH delimiter selects FixedWidth, and everything else
        /// goes to Delimited.
        /// </summary>
        public static int GetRecordCounts (this BatchJob source)
        {
            if (source.FileTypeID == new JobFileTypes().GetExcelType().ID)
            {
                Excel excel = new Excel(source);
                return excel.Count();
            }
            else if (source.FileDelimitorID == new JobFileTypeDelimitors().GetFixedWidthDelimitor().ID)
            {
                FixedWidth fixedWidth = new FixedWidth(source);
                return fixedWidth.Count();
            }
            else
            {
                Delimited delimited = new Delimited(source);
                return delimited.Count();
            }
        }

        public static void SaveJob(this BatchJob source)
        {
            // A null ID means the job has never been stored, so it is created. Any other ID
            // updates the existing job.
            if (source.ID == null)
            {
                Create create = new Create();
                create.New(source);
            }
            else
            {
                Update update = new Update();
                update.Existing(source);
            }
        }

        public static void DeleteJob(this BatchJob source)
        {
            Delete delete = new Delete();
            delete.DeleteJob(source);
        }

        /// <summary>
        /// Copies each schema definition returned by GetNodeDefinitions into an XmlNodeDefinition.
        /// That covers every node of the job's schema, not only the nodes that have a mapping.
        /// </summary>
        public static List<XmlNodeDefinition> GetMappedNodes(this BatchJob source)
        {
            List<XmlNodeDefinition> ret = new List<XmlNodeDefinition>();
            var items = source.GetNodeDefinitions();

            foreach (CytarixXmlSchemaDefinition item in items)
            {
                ret.Add(new XmlNodeDefinition()
                {
                    DataType = item.DataType,
                    Description = item.Description,
                    NodeName = item.NodeName,
                    Required = item.Required,
                    XPath = item.XPath,
                    NodeDisplayName = item.NodeDisplayName,
                    ParentNodeName = item.ParentNodeName,
                });
            }

            return ret;
        }

        public static List<CytarixXmlSchemaDefinition> GetNodeDefinitions(this BatchJob job)
        {
            // The schema is taken from the first mapping's SchemaID, which assumes all mappings of
            // the job share it. An empty mapping list throws ArgumentOutOfRangeException as soon
            // as a definition row is compared.
            return new CytarixXmlSchemaDefinition().GetList<CytarixXmlSchemaDefinition>().Where(n => n.SchemaID == job.MappedNodesWithValue[0].SchemaID).ToList();
        }

        public static char GetDelimitorValue(this BatchJob batchJob)
        {
            char delimitor;

            // Turns the stored delimiter label into its character. A null or unknown label falls
            // back to a comma.
            switch (batchJob.FileDelimitor)
            {
                case "COMMA":
                    delimitor = ',';
                    break;
                case "PIPE":
                    delimitor = '|';
                    break;
                case "TAB":
                    delimitor = '\t';
                    break;
                case "OTHER":
                    // char.Parse needs exactly one character. For example, "ab" throws
                    // FormatException, and a null OtherDelimitor throws ArgumentNullException.
                    delimitor = char.Parse(batchJob.OtherDelimitor);
                    break;
                default:
                    delimitor = ',';
                    break;
            }
            return delimitor;
        }

        /// <summary>
        /// Returns true only when no Jobs row has exactly this name. Apostrophes are doubled, and a
        /// null name is compared as ''.
        /// </summary>
        public static bool JobNameUnique(this BatchJob batchJob)
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = "SELECT COUNT(*) FROM Jobs WHERE Name = '" + (batchJob.JobName ?? string.Empty).Replace("'", "''") + "'";

                if (Convert.ToInt32(db.ExecuteScalar(sql)) == 0)
                {
                        return true;
                }
                return false;
            }
        }

        /// <summary>
        /// This lookup and the ones below each fetch the ID and label of one fixed row by its
        /// label, using their own connection. Callers compare IDs against them, so every comparison
        /// costs a query.
        /// </summary>
        public static JobFileTypes GetDelimitedType (this JobFileTypes jobFileTypes)
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = "SELECT ID,FileType FROM JobFileTypes WHERE FileType = 'DELIMITED'";
                return db.ExecuteQuerySingleResult<JobFileTypes>(sql);
            }
        }

        public static JobFileTypes GetExcelType(this JobFileTypes jobFileTypes)
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = "SELECT ID,FileType FROM JobFileTypes WHERE FileType = 'EXCEL'";
                return db.ExecuteQuerySingleResult<JobFileTypes>(sql);
            }
        }

        /// <summary>
        /// The delimiter lookups return the row for one of the five labels that GetDelimitorValue
        /// and the reader choice rely on.
        /// </summary>
        public static JobFileTypeDelimitors GetCommaDelimitor(this JobFileTypeDelimitors delimitorType)
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = "SELECT ID,Delimitor FROM JobFileTypeDelimitors WHERE Delimitor = 'COMMA'";
                return db.ExecuteQuerySingleResult<JobFileTypeDelimitors>(sql);
            }
        }

        public static JobFileTypeDelimitors GetPipeDelimitor(this JobFileTypeDelimitors delimitorType)
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = "SELECT ID,Delimitor FROM JobFileTypeDelimitors WHERE Delimitor = 'PIPE'";
                return db.ExecuteQuerySingleResult<JobFileTypeDelimitors>(sql);
            }
        }

        public static JobFileTypeDelimitors GetTabDelimitor(this JobFileTypeDelimitors delimitorType)
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = "SELECT ID,Delimitor FROM JobFileTypeDelimitors WHERE Delimitor = 'TAB'";
                return db.ExecuteQuerySingleResult<JobFileTypeDelimitors>(sql);
            }
        }

        public static JobFileTypeDelimitors GetOtherDelimitor(this JobFileTypeDelimitors delimitorType)
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = "SELECT ID,Delimitor FROM JobFileTypeDelimitors WHERE Delimitor = 'OTHER'";
                return db.ExecuteQuerySingleResult<JobFileTypeDelimitors>(sql);
            }
        }

        public static JobFileTypeDelimitors GetFixedWidthDelimitor(this JobFileTypeDelimitors delimitorType)
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                string sql = "SELECT ID,Delimitor FROM JobFileTypeDelimitors WHERE Delimitor = 'FIXED WIDTH'";
                return db.ExecuteQuerySingleResult<JobFileTypeDelimitors>(sql);
            }
        }
    }
}
