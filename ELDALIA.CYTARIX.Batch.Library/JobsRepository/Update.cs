/*
 * Rewrites a stored batch job from an edited BatchJob, using one Database connection on
 * AppSettings.SqliteDBPath. The Jobs and JobFiles rows are updated in place by the job's ID. The
 * fixed-width columns, the mappings and, when present, the export with its export mappings are
 * replaced: the stored rows are deleted and the new ones inserted. For each table the delete runs
 * before its inserts, so the stored set ends up equal to the one on source rather than merged with
 * it. The export is the one child that gets a new rowid, and its mappings are written against that
 * new ID.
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
    /// Has no fields; each call to Existing opens and disposes its own connection.
    /// </summary>
    public class Update
    {
        /// <summary>
        /// Expects a job whose Jobs and JobFiles rows were already written, as Create.New does.
        /// source.ID must have a value and source.MappedNodesWithValue must be non-null. CreatedBy
        /// and CreatedDTG are left as stored; only the LastModifiedBy and LastModifiedDTG pair is
        /// set.
        /// </summary>
        public void Existing(BatchJob source)
        {
            // Reading Value throws InvalidOperationException when ID is empty, before the
            // connection is opened.
            int existingJobID = source.ID.Value;
            using (var sqliteConnection = new Database(AppSettings.SqliteDBPath))
            {
                // Enabled is set to 'True' on every update, so saving a job that was disabled
                // enables it again.
                string sqlUpdateExisting = "UPDATE Jobs SET Name=@Name,LastModifiedBy=@LastModifiedBy,LastModifiedDTG=@LastModifiedDTG,Enabled='True',RunInOrder=@RunInOrder WHERE ID=@ID";
                List<SQLiteParameter> paramsUpdateExisting = new List<SQLiteParameter>
                {
                    new SQLiteParameter() { ParameterName="@Name", Value=source.JobName , DbType= System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@LastModifiedBy", Value=source.LastModifiedBy , DbType= System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@LastModifiedDTG", Value=source.LastModifiedDTG , DbType= System.Data.DbType.String},
                    new SQLiteParameter() { ParameterName="@RunInOrder", Value=source.RunInOrder , DbType= System.Data.DbType.String},
                    new SQLiteParameter() { ParameterName="@ID", Value=existingJobID , DbType= System.Data.DbType.String},
                };
                sqliteConnection.ExecuteNonQuery(sqlUpdateExisting, paramsUpdateExisting);
                // The file row is updated by JobID rather than replaced, so it keeps its own row
                // ID. A job without a JobFiles row gets none from this statement.
                string sqlUpdateExistingFile = "UPDATE JobFiles SET FileName=@FileName,FilePath=@FilePath,FileTypeID=@FileTypeID,HasColumnHeaders=@HasColumnHeaders,FileDelimitorID=@FileDelimitorID,OtherDelimitor=@OtherDelimitor,FileDelimitor=@FileDelimitor,FileType=@FileType WHERE JobID=@JobID";
                // FileName is the file name of the path, the same as on create: "D:\feeds\a.csv"
                // gives "a.csv".
                List<SQLiteParameter> paramsUpdateExistingFile = new List<SQLiteParameter>
                {
                    new SQLiteParameter() { ParameterName="@JobID", Value=existingJobID , DbType= System.Data.DbType.Int32 },
                    new SQLiteParameter() { ParameterName="@FileName", Value=System.IO.Path.GetFileName(source.FilePathLocation) , DbType= System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@FilePath", Value=source.FilePathLocation , DbType= System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@FileTypeID", Value=source.FileTypeID , DbType= System.Data.DbType.Int32 },
                    new SQLiteParameter() { ParameterName="@HasColumnHeaders", Value=source.HasHeaders , DbType= System.Data.DbType.Int32 },
                    new SQLiteParameter() { ParameterName="@FileDelimitorID", Value=source.FileDelimitorID , DbType= System.Data.DbType.Int32 },
                    new SQLiteParameter() { ParameterName="@OtherDelimitor", Value=source.OtherDelimitor , DbType= System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@FileDelimitor", Value=source.FileDelimitor , DbType= System.Data.DbType.String },
                    new SQLiteParameter() { ParameterName="@FileType", Value=source.FileType , DbType= System.Data.DbType.String },
                };
                sqliteConnection.ExecuteNonQuery(sqlUpdateExistingFile, paramsUpdateExistingFile);
                // The old fixed-width columns are always deleted, and new ones are written only
                // when the job is still delimited with the fixed-width delimiter.
                string sqlDeleteFWC = "DELETE FROM JobFixedWidthColumns WHERE JobID=@JobID";
                List<SQLiteParameter> sqlDeleteFWCParams = new List<SQLiteParameter>
                {
                    new SQLiteParameter() { DbType=System.Data.DbType.Int32, ParameterName="@JobID", Value=existingJobID }
                };
                sqliteConnection.ExecuteNonQuery(sqlDeleteFWC, sqlDeleteFWCParams);
                // Same test as in Create.New. For example, switching a fixed-width job to a comma
                // delimiter skips this branch, so after the delete above the job has no
                // JobFixedWidthColumns rows at all.
                if (source.FileTypeID == new JobFileTypes().GetDelimitedType().ID && source.FileDelimitorID == new JobFileTypeDelimitors().GetFixedWidthDelimitor().ID)
                {
                    // Rows are inserted in list order under existingJobID. The list must be
                    // non-null whenever this branch is taken.
                    foreach (var column in source.FixedWidthColumnDefinitions)
                    {
                        string sqlColumns = "INSERT INTO JobFixedWidthColumns (JobID,ColumnName,Width) VALUES (@JobID,@ColumnName,@Width)";
                        List<SQLiteParameter> columnParams = new List<SQLiteParameter>()
                        {
                          new SQLiteParameter() { ParameterName="@JobID", Value=existingJobID , DbType=System.Data.DbType.Int32 },
                          new SQLiteParameter() { ParameterName="@ColumnName", Value=column.Name , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@Width", Value=column.Width , DbType=System.Data.DbType.Int32 },
                        };
                        sqliteConnection.ExecuteNonQuery(sqlColumns, columnParams);
                    }
                }
                // All stored mappings of the job are removed before the new list is inserted. A
                // node dropped from MappedNodesWithValue therefore disappears, and an empty list
                // leaves the job with no mappings.
                string sqlDeleteMappings = "DELETE FROM JobMappings WHERE  JobID = @JobID";
                List<SQLiteParameter> sqlDeleteMappingsParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter() { DbType=System.Data.DbType.Int32, ParameterName="@JobID", Value=existingJobID }
                    };
                sqliteConnection.ExecuteNonQuery(sqlDeleteMappings, sqlDeleteMappingsParams);
                // Each mapping is written under existingJobID, the ID taken from source, not under
                // a fresh rowid as on create.
                foreach (var mappings in source.MappedNodesWithValue)
                {
                    string sqlMappings = "INSERT INTO JobMappings (JobID,SchemaID,CytarixXmlNodeID,Value,IsFileImportData) VALUES (@JobID,@SchemaID,@CytarixXmlNodeID,@Value,@IsFileImportData)";
                    // The flag is stored as the text "True" or "False", the same form Create.New
                    // uses.
                    List<SQLiteParameter> mappingParams = new List<SQLiteParameter>()
                        {
                          new SQLiteParameter() { ParameterName="@JobID", Value=existingJobID , DbType=System.Data.DbType.Int32 },
                          new SQLiteParameter() { ParameterName="@SchemaID", Value=mappings.SchemaID , DbType=System.Data.DbType.Int32 },
                          new SQLiteParameter() { ParameterName="@CytarixXmlNodeID", Value=mappings.CytarixXmlNodeID , DbType=System.Data.DbType.Int32 },
                          new SQLiteParameter() { ParameterName="@Value", Value=mappings.Value , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@IsFileImportData", Value=mappings.IsFileImportDataBool ? "True" : "False" , DbType=System.Data.DbType.String },
                        };
                    sqliteConnection.ExecuteNonQuery(sqlMappings, mappingParams);
                }
                // When source.JobExports is null this whole block is skipped, and any stored
                // export and export mappings stay as they were rather than being removed.
                if (source.JobExports != null)
                {
                    // Looks up the currently stored export row for this job. If the job had no
                    // export before, the ID is 0 and there are no old mappings to delete.
                    int exportid = new JobExports().GetList().Where(x => x.JobID == existingJobID).FirstOrDefault()?.ID ?? 0;
                    // The old export's mappings are deleted by the ID captured above. That lookup
                    // must run before the JobExports row is deleted below, or the ID could no
                    // longer be found.
                    string sqlDeleteExportMappings = "DELETE FROM JobExportMappings WHERE JobExportID = @JobExportID";
                    List<SQLiteParameter> sqlDeleteExportMappingsParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter() { DbType=System.Data.DbType.Int32, ParameterName="@JobExportID", Value=exportid }
                    };
                    sqliteConnection.ExecuteNonQuery(sqlDeleteExportMappings, sqlDeleteExportMappingsParams);

                    // Every stored export row of the job is deleted, not only the one whose ID was
                    // looked up. After the insert below succeeds, the job therefore has exactly
                    // one export row.
                    string sqlDeleteExport = "DELETE FROM JobExports WHERE JobID = @JobID";
                    List<SQLiteParameter> sqlDeleteExportParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter() { DbType=System.Data.DbType.Int32, ParameterName="@JobID", Value=existingJobID }
                    };
                    sqliteConnection.ExecuteNonQuery(sqlDeleteExport, sqlDeleteExportParams);

                    // The export is reinserted rather than updated, so it receives a new rowid,
                    // which is returned by the trailing SELECT last_insert_rowid().
                    string sqlExports = "INSERT INTO JobExports (JobID,SchemaID,FilePath,HasColumnHeaders,FileName,AppendDateTime,ExportNotRequired,ExportXMls,ExportXMlGroupingColumn,ExportCSV,ExportNotification,NotificationEmails,ExportLabels) VALUES (@JobID,@SchemaID,@FilePath,@HasColumnHeaders,@FileName,@AppendDateTime,@ExportNotRequired,@ExportXMls,@ExportXMlGroupingColumn,@ExportCSV,@ExportNotification,@NotificationEmails,@ExportLabels);SELECT last_insert_rowid();";
                    List<SQLiteParameter> exportParams = new List<SQLiteParameter>()
                        {
                          new SQLiteParameter() { ParameterName="@JobID", Value=existingJobID , DbType=System.Data.DbType.String },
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
                    // exportidnew differs from the old exportid. With an old export 7 and a new
                    // rowid of 12, the mappings of 7 were deleted above and the ones below are
                    // written with JobExportID 12.
                    int exportidnew = Convert.ToInt32(sqliteConnection.ExecuteScalar(sqlExports, exportParams));
                    // A null JobExportMappings leaves the new export with no mappings, because the
                    // old ones were already deleted.
                    if (source.JobExportMappings != null)
                    {

                        foreach (var mappings in source.JobExportMappings)
                        {
                            string sqlMappings = "INSERT INTO JobExportMappings (JobExportID,FromXML,ColumnName,ColumnData,XmlSchemaDefinitionID) VALUES (@JobExportID,@FromXML,@ColumnName,@ColumnData,@XmlSchemaDefinitionID);SELECT last_insert_rowid();";
                            List<SQLiteParameter> mappingParams = new List<SQLiteParameter>()
                        {
                          new SQLiteParameter() { ParameterName="@JobExportID", Value=exportidnew , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@FromXML", Value=mappings.FromXML , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@ColumnName", Value=mappings.ColumnName , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@ColumnData", Value=mappings.ColumnData , DbType=System.Data.DbType.String },
                          new SQLiteParameter() { ParameterName="@XmlSchemaDefinitionID", Value=mappings.XmlSchemaDefinitionID , DbType=System.Data.DbType.String },
                        };
                            // The rowid returned by the trailing SELECT is not used.
                            sqliteConnection.ExecuteScalar(sqlMappings, mappingParams);
                        }
                    }
                }
            }
        }
    }
}
