-- A demo job, written the way the configuration app saves it. Load it into the service's
-- database (created on the service's first start) with:
--   sqlite3 ELDALIA.CYTARIX.Batch.WindowService/bin/Debug/Sqlite/CytarixBatchDB.sqlite < example/demo-job.sql
-- Tenant API tab: the CYTARIX stand-in on this machine (the URL ends with a slash).
INSERT INTO CytarixApiSettings (ID,URL,Username,ApiKey) VALUES (1,'http://localhost:8081/','batchuser','key-123');
-- SMTP tab: the SMTP server started from tests/smtp.
UPDATE SmtpSettings SET Server='localhost',Port='2525',User='mailer',Pass='s3cret',SendFromEmail='batch@example.test' WHERE ID=1;
-- Custom Actions tab: the two plug-ins in the CustomActions folder.
INSERT INTO CustomActions (ActionName,ActionType,Purpose,DLLFileName) VALUES
 ('~ELDALIA.CYTARIX.Batch.CustomActions.CarrierCodeTranslation','Import','Translate the carrier code','ELDALIA.CYTARIX.Batch.CustomActions.dll'),
 ('~ELDALIA.CYTARIX.Batch.CustomActions.CarrierLabel','Export','Export the label Guid','ELDALIA.CYTARIX.Batch.CustomActions.dll');
-- New job wizard: a comma delimited file with a header row, mapped onto the request schema (1).
INSERT INTO Jobs (ID,Name,CreatedBy,CreatedDTG,Enabled,RunInOrder) VALUES (1,'Demo orders','demo','12/14/2026 09:00:00','True','False');
INSERT INTO JobFiles (JobID,FileName,FilePath,FileTypeID,FileType,HasColumnHeaders,FileDelimitorID,FileDelimitor,OtherDelimitor)
 VALUES (1,'orders.csv','/tmp/cytarix-demo/in/orders.csv',1,'DELIMITED',1,1,'COMMA','');
INSERT INTO JobMappings (JobID,SchemaID,CytarixXmlNodeID,Value,IsFileImportData) VALUES
 (1,1,1,'batchuser','False'),(1,1,2,'CarrierCode','True'),(1,1,3,'CarrierCode','True'),(1,1,4,'Weight','True'),
 (1,1,5,'CompanyName','True'),(1,1,9,'Reference','True'),(1,1,10,'Street','True'),(1,1,13,'City','True'),
 (1,1,14,'Region','True'),(1,1,15,'PostalCode','True'),(1,1,16,'Country','True');
-- Export settings: CSV and XML files grouped by Country, and a notice to two addresses, from the
-- response schema (2).
INSERT INTO JobExports (ID,JobID,ExportNotRequired,ExportXMls,ExportXMlGroupingColumn,ExportCSV,ExportNotification,NotificationEmails,ExportLabels,SchemaID,FilePath,HasColumnHeaders,FileName,AppendDateTime)
 VALUES (1,1,'False','True','Country','True','True','ops@example.test;audit@example.test','False',2,'/tmp/cytarix-demo/out','True','export.csv','False');
INSERT INTO JobExportMappings (JobExportID,FromXML,ColumnName,ColumnData,XmlSchemaDefinitionID) VALUES
 (1,'True','ShipmentID','',17),(1,'True','WayBill','',20),(1,'True','Reference','',22),(1,'True','TotalCharge','',23),(1,'True','Label','',37);
