/*
 * Persists a new batch job into the SQLite database. It writes one Jobs row, one JobFiles row,
 * optional fixed-width column rows, one JobMappings row per mapped node and, when an export is
 * set, one JobExports row with its JobExportMappings rows. Every statement runs through the same
 * Database instance, which is opened on AppSettings.SqliteDBPath and disposed when New returns.
 * The Jobs insert must run first, because the rowid it returns becomes the JobID of every child
 * row. In the same way, the export insert must come before its mappings, whose JobExportID is the
 * export's rowid. Delete and Update in the same namespace remove and rewrite these same tables for
 * a job that already exists.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Sqlite;
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace ELDALIA.CYTARIX.Batch.Library.JobsRepository
{
    /// <summary>
    /// Has no fields, so one instance can be reused: each call to New opens and disposes its own
    /// connection.
    /// </summary>
    public class Create
    {

        /// <summary>
        /// Writes everything described by source. source.MappedNodesWithValue is enumerated with no
        /// null check, so it must be non-null, though it may be empty. The stored Enabled value is
        /// always the text 'True', whatever source holds, and the new job ID is not written back to
        /// source.ID.
        /// </summary>
        public void New(BatchJob source)
        {
            using (Database sqliteConnection = new Database(AppSettings.SqliteDBPath))
            {
                // The INSERT and SELECT last_insert_rowid() are sent as one command on the same
                // connection. The scalar read back is therefore the rowid of the Jobs row just
                // created, which is why ExecuteScalar is used here instead of ExecuteNonQuery.
                string sql = "INSERT INTO Jobs (Name,CreatedBy,CreatedDTG,Enabled,RunInOrder) VALUES (@Name,@CreatedBy,@CreatedDTG,'True',@RunInOrder);SELECT last_insert_rowid();";
                List<SQLiteParameter> parameters = new List<SQLiteParameter>()
                {
                    new SQLiteParameter() { ParameterName="@Name", Value=source.JobName, DbType=System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@CreatedBy", Value=source.CreatedBy, DbType=System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@CreatedDTG", Value=source.CreatedDTG, DbType=System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@RunInOrder", Value=source.RunInOrder, DbType=System.Data.DbType.String },
                };
                // Convert.ToInt32 turns the returned scalar into an int, so a rowid of 42 gives
                // jobId 42, while a rowid above Int32.MaxValue would throw OverflowException.
                // jobId is the only link between the Jobs row and every row written below.
                int jobId = Convert.ToInt32(sqliteConnection.ExecuteScalar(sql, parameters));
                // Exactly one JobFiles row is written per job, keyed by jobId. Update.Existing
                // later rewrites this row in place with WHERE JobID.
                string sqlFiles = "INSERT INTO JobFiles (JobID,FileName,FilePath,FileTypeID,HasColumnHeaders,FileDelimitorID,OtherDelimitor,FileDelimitor,FileType) VALUES (@JobID,@FileName,@FilePath,@FileTypeID,@HasColumnHeaders,@FileDelimitorID,@OtherDelimitor,@FileDelimitor,@FileType)";
                // FileName is the file name of the path on this platform: "C:\in\orders.txt" gives
                // "orders.txt", and a path ending in a separator gives an empty FileName.
                List<SQLiteParameter> fileParams = new List<SQLiteParameter>()
                {
                    new SQLiteParameter() { ParameterName="@JobID", Value=jobId , DbType=System.Data.DbType.Int32 },
                    new SQLiteParameter() { ParameterName="@FileName", Value=System.IO.Path.GetFileName(source.FilePathLocation) , DbType=System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@FilePath", Value=source.FilePathLocation , DbType=System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@FileTypeID", Value=source.FileTypeID , DbType=System.Data.DbType.Int32 },
                    new SQLiteParameter() { ParameterName="@HasColumnHeaders", Value=source.HasHeaders , DbType=System.Data.DbType.Int32 },
                    new SQLiteParameter() { ParameterName="@FileDelimitorID", Value=source.FileDelimitorID , DbType=System.Data.DbType.Int32 },
                    new SQLiteParameter() { ParameterName="@OtherDelimitor", Value=source.OtherDelimitor , DbType=System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@FileDelimitor", Value=source.FileDelimitor , DbType=System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@FileType", Value=source.FileType , DbType=System.Data.DbType.String },
                };
                sqliteConnection.ExecuteNonQuery(sqlFiles, fileParams);
                // Fixed-width column definitions are stored only when the file type is the
                // delimited type and the chosen delimiter is the fixed-width one. For any other
                // combination, FixedWidthColumnDefinitions is ignored. Both reference IDs are read
                // through fresh lookup objects on every call.
                if (source.FileTypeID == new JobFileTypes().GetDelimitedType().ID && source.FileDelimitorID == new JobFileTypeDelimitors().GetFixedWidthDelimitor().ID)
                {
                    // One row is written per definition, in list order. For example, columns Id
                    // (width 5) and Amount (width 10) on job 42 become the rows (42, Id, 5) and
                    // (42, Amount, 10). The list must be non-null whenever this branch is taken.
                    foreach (var column in source.FixedWidthColumnDefinitions)
                    {
                        string sqlColumns = "INSERT INTO JobFixedWidthColumns (JobID,ColumnName,Width) VALUES (@JobID,@ColumnName,@Width)";
                        List<SQLiteParameter> columnParams = new List<SQLiteParameter>()
                        {
                          new SQLiteParameter() { ParameterName="@JobID", Value=jobId , DbType=System.Data.DbType.Int32 },
                          new SQLiteParameter() { ParameterName="@ColumnName", Value=column.Name , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@Width", Value=column.Width , DbType=System.Data.DbType.Int32 },
                        };
                        sqliteConnection.ExecuteNonQuery(sqlColumns, columnParams);
                    }
                }
                // Each mapped node becomes one JobMappings row under jobId; an empty list writes
                // none.
                foreach (var mappings in source.MappedNodesWithValue)
                {
                    string sqlMappings = "INSERT INTO JobMappings (JobID,SchemaID,CytarixXmlNodeID,Value,IsFileImportData) VALUES (@JobID,@SchemaID,@CytarixXmlNodeID,@Value,@IsFileImportData)";
                    // IsFileImportDataBool is stored as the text "True" or "False", the same text
                    // form used for Jobs.Enabled above.
                    List<SQLiteParameter> mappingParams = new List<SQLiteParameter>()
                        {
                          new SQLiteParameter() { ParameterName="@JobID", Value=jobId , DbType=System.Data.DbType.Int32 },
                          new SQLiteParameter() { ParameterName="@SchemaID", Value=mappings.SchemaID , DbType=System.Data.DbType.Int32 },
                          new SQLiteParameter() { ParameterName="@CytarixXmlNodeID", Value=mappings.CytarixXmlNodeID , DbType=System.Data.DbType.Int32 },
                          new SQLiteParameter() { ParameterName="@Value", Value=mappings.Value , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@IsFileImportData", Value=mappings.IsFileImportDataBool ? "True" : "False" , DbType=System.Data.DbType.String },
                        };
                    sqliteConnection.ExecuteNonQuery(sqlMappings, mappingParams);
                }
                // A null JobExports skips both the export and its mappings, so
                // source.JobExportMappings is ignored unless JobExports is set.
                if (source.JobExports != null)
                {
                    // Like the Jobs insert, this statement ends with SELECT last_insert_rowid() so
                    // that the new export's rowid comes back for its mappings.
                    string sqlExports = "INSERT INTO JobExports (JobID,SchemaID,FilePath,HasColumnHeaders,FileName,AppendDateTime,ExportNotRequired,ExportXMls,ExportXMlGroupingColumn,ExportCSV,ExportNotification,NotificationEmails,ExportLabels) VALUES (@JobID,@SchemaID,@FilePath,@HasColumnHeaders,@FileName,@AppendDateTime,@ExportNotRequired,@ExportXMls,@ExportXMlGroupingColumn,@ExportCSV,@ExportNotification,@NotificationEmails,@ExportLabels);SELECT last_insert_rowid();";
                    List<SQLiteParameter> exportParams = new List<SQLiteParameter>()
                        {
                          new SQLiteParameter() { ParameterName="@JobID", Value=jobId , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@SchemaID", Value=source.JobExports.SchemaID , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@FilePath", Value=source.JobExports.FilePath , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@HasColumnHeaders", Value=source.JobExports.HasColumnHeaders , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@FileName", Value=source.JobExports.FileName , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@AppendDateTime", Value=source.JobExports.AppendDateTime , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@ExportNotRequired", Value=source.JobExports.ExportNotRequired , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@ExportXMls", Value=source.JobExports.ExportXMls , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@ExportXMlGroupingColumn", Value=source.JobExports.ExportXMlGroupingColumn , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@ExportCSV", Value=source.JobExports.ExportCSV , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@ExportNotification", Value=source.JobExports.ExportNotification , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@NotificationEmails", Value=source.JobExports.NotificationEmails , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@ExportLabels", Value=source.JobExports.ExportLabels , DbType=System.Data.DbType.String },
                        };
                    // The mappings are keyed by exportid, not jobId. With an export rowid of 7,
                    // every mapping below is written with JobExportID 7.
                    int exportid = Convert.ToInt32(sqliteConnection.ExecuteScalar(sqlExports, exportParams));
                    if (source.JobExportMappings != null)
                    {
                        // Unlike MappedNodesWithValue, a null JobExportMappings is allowed and
                        // simply writes no export mappings.
                        foreach (var mappings in source.JobExportMappings)
                        {
                            string sqlMappings = "INSERT INTO JobExportMappings (JobExportID,FromXML,ColumnName,ColumnData,XmlSchemaDefinitionID) VALUES (@JobExportID,@FromXML,@ColumnName,@ColumnData,@XmlSchemaDefinitionID);SELECT last_insert_rowid();";
                            List<SQLiteParameter> mappingParams = new List<SQLiteParameter>()
                        {
                          new SQLiteParameter() { ParameterName="@JobExportID", Value=exportid , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@FromXML", Value=mappings.FromXML , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@ColumnName", Value=mappings.ColumnName , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@ColumnData", Value=mappings.ColumnData , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@XmlSchemaDefinitionID", Value=mappings.XmlSchemaDefinitionID , DbType=System.Data.DbType.String },
                        };
                            // ExecuteScalar runs the insert; the rowid returned by its trailing
                            // SELECT is discarded.
                            sqliteConnection.ExecuteScalar(sqlMappings, mappingParams);
                        }
                    }
                }
            }
        }
    }
}
