using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System.Data;
using System.Xml;

namespace ELDALIA.CYTARIX.Batch.Interfaces
{
    /// <summary>
    /// A custom action run while a request is built: it may change the request document for the
    /// schema node it is registered under.
    /// </summary>
    public interface ICustomActionImport
    {
        XmlDocument CustomAction(CytarixXmlSchemaDefinition nodeDefinition, DataRow DataSourceRow, XmlDocument XmlRequestDoc, MappedXmlNodes CurrentNodeMappings);
    }
}
