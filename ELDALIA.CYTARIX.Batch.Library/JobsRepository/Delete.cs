/*
 * Removes a stored batch job and its child rows from the SQLite database through one Database
 * connection opened on AppSettings.SqliteDBPath. The export, export-mapping, mapping, fixed-width
 * and file rows are deleted first and the Jobs row last. Each is deleted by the job's ID, except
 * the export mappings, which are deleted by the export's ID.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Sqlite;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;

namespace ELDALIA.CYTARIX.Batch.Library.JobsRepository
{
    public class Delete
    {
        public void DeleteJob(BatchJob source)
        {
            // source.ID must have a value. Reading Value on an empty nullable throws
            // InvalidOperationException before the connection is opened or any row is touched.
            int existingJobID = source.ID.Value;
            using (var sqliteConnection = new Database(AppSettings.SqliteDBPath))
            {
                // Whether export rows are removed depends on the in-memory source.JobExports, not
                // on what is stored. When it is null, any stored JobExports and JobExportMappings
                // rows for the job stay.
                if(source.JobExports != null)
                {
                    // The export ID is read before the JobExports row is deleted, because the
                    // mapping delete below needs it and the row would be gone afterwards. A stored
                    // export row for the job must exist; otherwise FirstOrDefault yields null and
                    // reading ID throws.
                    int exportID = new JobExports().GetList().Where(x => x.JobID == existingJobID).FirstOrDefault().ID;
                    string sqlDeleteExport = "DELETE FROM JobExports WHERE JobID = @JobID";
                    List<SQLiteParameter> sqlDeleteExportParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter() { DbType=System.Data.DbType.Int32, ParameterName="@JobID", Value=existingJobID }
                    };
                    sqliteConnection.ExecuteNonQuery(sqlDeleteExport, sqlDeleteExportParams);

                    // With job 42 whose export row had ID 7, the statement above removed the
                    // JobExports rows for job 42, and this one removes the mappings with
                    // JobExportID 7.
                    string sqlDeleteExportMappings = "DELETE FROM JobExportMappings WHERE JobExportID = @JobExportID";
                    List<SQLiteParameter> sqlDeleteExportMappingsParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter() { DbType=System.Data.DbType.Int32, ParameterName="@JobExportID", Value=exportID }
                    };
                    sqliteConnection.ExecuteNonQuery(sqlDeleteExportMappings, sqlDeleteExportMappingsParams);
                }
                string sqlDeleteMappings = "DELETE FROM JobMappings WHERE  JobID = @JobID";
                List<SQLiteParameter> sqlDeleteMappingsParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter() { DbType=System.Data.DbType.Int32, ParameterName="@JobID", Value=existingJobID }
                    };
                sqliteConnection.ExecuteNonQuery(sqlDeleteMappings, sqlDeleteMappingsParams);

                string sqlDeleteFWC = "DELETE FROM JobFixedWidthColumns WHERE JobID=@JobID";
                List<SQLiteParameter> sqlDeleteFWCParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter() { DbType=System.Data.DbType.Int32, ParameterName="@JobID", Value=existingJobID }
                    };
                sqliteConnection.ExecuteNonQuery(sqlDeleteFWC, sqlDeleteFWCParams);

                string sqlDeleteFiles = "DELETE FROM JobFiles WHERE JobID=@JobID";
                List<SQLiteParameter> sqlDeleteFilesParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter() { DbType=System.Data.DbType.Int32, ParameterName="@JobID", Value=existingJobID }
                    };
                sqliteConnection.ExecuteNonQuery(sqlDeleteFiles, sqlDeleteFilesParams);

                // The Jobs row is removed last, after every child table keyed to the job has been
                // cleared.
                string sqlDeleteJobs = "DELETE FROM Jobs WHERE ID=@JobID";
                List<SQLiteParameter> sqlDeleteJobssParams = new List<SQLiteParameter>
                    {
                        new SQLiteParameter() { DbType=System.Data.DbType.Int32, ParameterName="@JobID", Value=existingJobID }
                    };
                sqliteConnection.ExecuteNonQuery(sqlDeleteJobs, sqlDeleteJobssParams);
            }
        }

    }
}
