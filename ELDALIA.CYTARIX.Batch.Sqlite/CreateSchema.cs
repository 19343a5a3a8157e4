/*
 * Builds an empty database's tables and then its default rows, all from the constructor. The
 * caller passes an already open connection. GetObjectCreateStatements returns thirteen CREATE
 * TABLE statements, and CreateObjects runs them one by one on that connection. PopulateDefaultData
 * is then given the same connection once every table exists. None of the statements uses IF NOT
 * EXISTS, so this can only run against a database file that has no tables yet.
 */
using System.Collections.Generic;
using System.Data.SQLite;

namespace ELDALIA.CYTARIX.Batch.Sqlite
{
    /// <summary>
    /// This class creates all the tables required
    /// </summary>
    internal class CreateSchema
    {
        /// <summary>
        /// Kept for the object's lifetime but never opened or closed here; the caller owns the
        /// connection and its state.
        /// </summary>
        SQLiteConnection DBconn { get; }
        public CreateSchema(SQLiteConnection dbConn)
        {
            DBconn = dbConn;
            // Tables must exist before PopulateDefaultData runs, so this call has to stay ahead of
            // the next line.
            CreateObjects(GetObjectCreateStatements());
            // Constructed only for what its constructor does with the connection; the instance
            // itself is discarded.
            new PopulateDefaultData(DBconn);
        }
        private List<string> GetObjectCreateStatements()
        {
            //This is where we create all our sql statments to create the tables, all in the one List<string>
            List<string> sqlcreateDb = new List<string>();

            // SQLite treats varchar(n) as text affinity and does not enforce the length. With
            // integer primary key autoincrement, ID aliases the rowid and deleted IDs are not
            // handed out again.
            string cytarixApiSettings = "CREATE TABLE CytarixApiSettings (ID integer primary key autoincrement, URL varchar(250) NOT NULL, Username varchar(250) NOT NULL, ApiKey varchar(250) NOT NULL)";
            string jobs = "CREATE TABLE Jobs (ID integer primary key autoincrement, Name varchar(250), CreatedBy varchar(250), CreatedDTG varchar(250),LastModifiedBy varchar(250), LastModifiedDTG varchar(250), Enabled varchar(250), RunInOrder varchar(50))";
            // JobID and similar link columns are plain integers with no foreign key constraints,
            // so nothing removes child rows when a Job row is deleted.
            string jobFiles = "CREATE TABLE JobFiles (ID integer primary key autoincrement,JobID integer,FileName varchar(250), FilePath varchar(250),FileTypeID integer,FileType varchar(250),HasColumnHeaders integer,FileDelimitorID integer, FileDelimitor varchar(250), OtherDelimitor varchar(250))";
            string jobFixedWidthColumns = "CREATE TABLE JobFixedWidthColumns (ID integer primary key autoincrement,JobID integer,ColumnName varchar(250),Width integer)";
            string jobMappings = "CREATE TABLE JobMappings (ID integer primary key autoincrement,JobID integer,SchemaID integer, CytarixXmlNodeID integer, Value varchar(500), IsFileImportData varchar(500))";
            string jobExports = "CREATE TABLE JobExports (ID integer primary key autoincrement,JobID integer,ExportNotRequired varchar(250),ExportXMls varchar(250),ExportXMlGroupingColumn varchar(250),ExportCSV varchar(250),ExportNotification varchar(250),NotificationEmails varchar(999),ExportLabels varchar(250),SchemaID integer,FilePath varchar(250),HasColumnHeaders varchar(250),FileName varchar(250),AppendDateTime varchar(250))";
            string jobExportMappings = "CREATE TABLE JobExportMappings (ID integer primary key autoincrement,JobExportID integer,FromXML nvarchar(500),ColumnName nvarchar(500),ColumnData nvarchar(500),XmlSchemaDefinitionID integer)";
            string smtpsettings = "CREATE TABLE SmtpSettings (ID integer primary key autoincrement,Server varchar(250),Port varchar(250),User varchar(250), Pass varchar(250),SendFromEmail varchar(250))";
            string customActions = "CREATE TABLE CustomActions (ID integer primary key autoincrement,ActionName varchar(250),ActionType varchar(250),Purpose varchar(250), DLLFileName varchar(250))";
            string jobFileTypes = "CREATE TABLE JobFileTypes (ID integer primary key autoincrement,FileType varchar(250))";
            string jobFileTypeDelimitors = "CREATE TABLE JobFileTypeDelimitors (ID integer primary key autoincrement,Delimitor varchar(250))";
            string cytarixXmlSchemas = "CREATE TABLE CytarixXmlSchemas (ID integer primary key autoincrement,SchemaName varchar(250),LastUpdated nvarchar(250), Enabled varchar(250),IsRequest varchar(50))";
            string cytarixXmlSchemaDefinition = "CREATE TABLE CytarixXmlSchemaDefinition (ID integer primary key autoincrement,SchemaID integer,NodeName varchar(250),NodeDisplayName varchar(250),ParentNodeName varchar(250),Description varchar(250),XPath varchar(250),DataType varchar(250),Required varchar(250),Hidden varchar(50))";

            // Add order sets execution order. Since no table declares a reference to another, the
            // order affects only which table a mid-list failure stops at.
            sqlcreateDb.Add(cytarixApiSettings);
            sqlcreateDb.Add(jobs);
            sqlcreateDb.Add(jobFiles);
            sqlcreateDb.Add(jobFixedWidthColumns);
            sqlcreateDb.Add(jobMappings);
            sqlcreateDb.Add(jobExports);
            sqlcreateDb.Add(jobExportMappings);
            sqlcreateDb.Add(smtpsettings);
            sqlcreateDb.Add(customActions);
            sqlcreateDb.Add(jobFileTypes);
            sqlcreateDb.Add(jobFileTypeDelimitors);
            sqlcreateDb.Add(cytarixXmlSchemas);
            sqlcreateDb.Add(cytarixXmlSchemaDefinition);

            return sqlcreateDb;
        }
        private void CreateObjects(List<string> objectCommands)
        {
            // One command is reused and only its text changes per statement. Each statement runs
            // on its own without a surrounding transaction, so a failure partway leaves the
            // earlier tables in place.
            using (SQLiteCommand command = new SQLiteCommand(DBconn))
            {
                foreach (string cmd in objectCommands)
                {
                    command.CommandText = cmd;
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
