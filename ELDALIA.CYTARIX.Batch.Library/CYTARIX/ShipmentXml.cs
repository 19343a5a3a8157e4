/*
 * Reads the shipment XML schema that is stored in the Sqlite database located through
 * AppSettings.SqliteDBPath. Both members open their own short-lived connection and read only
 * schema ID 1: one returns when that schema was last updated, the other returns its node
 * definitions.
 */
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Sqlite;
using System.Collections.Generic;

namespace ELDALIA.CYTARIX.Batch.Library.CYTARIX
{
    public static class ShipmentXml
    {
        public static string VersionDefinedFrom
        {
            get
            {
                using (Database db = new Database(AppSettings.SqliteDBPath))
                {
                    var query = "SELECT LastUpdated FROM CytarixXmlSchemas WHERE ID = '1'";
                    // The scalar is turned into text with ToString, so callers receive the stored
                    // LastUpdated value as a string rather than a typed date.
                    return db.ExecuteScalar(query).ToString();
                }
            }
        }

        public static List<CytarixXmlSchemaDefinition> GetXmlRequestNodes()
        {
            using (Database db = new Database(AppSettings.SqliteDBPath))
            {
                var query = $"SELECT * FROM CytarixXmlSchemaDefinition WHERE SchemaID = '1'";

                return db.ExecuteQuery<CytarixXmlSchemaDefinition>(query);
            }
        }
    }
}
