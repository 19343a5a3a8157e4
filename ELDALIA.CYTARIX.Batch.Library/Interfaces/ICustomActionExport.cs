using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System.Data;
using System.Xml;

namespace ELDALIA.CYTARIX.Batch.Interfaces
{
    /// <summary>
    /// A custom action run while the export table is built: it may fill the export row from the
    /// response document.
    /// </summary>
    public interface ICustomActionExport
    {
        DataRow CustomAction(BatchJob batchJob, DataRow DataSourceRow, XmlDocument XmlResponseDoc, CytarixXmlSchemaDefinition schemaDefinition);
    }
}
