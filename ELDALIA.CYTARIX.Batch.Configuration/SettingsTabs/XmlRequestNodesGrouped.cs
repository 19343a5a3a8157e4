/*
 * Holds shared static state: a list of XML schema node definitions and a lookup grouping such
 * definitions by an object key.
 */
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System.Collections.Generic;
using System.Linq;

namespace ELDALIA.CYTARIX.Batch.Configuration.SettingsTabs
{
    public static class XmlRequestNodesGrouped
    {
        public static Lookup<object, CytarixXmlSchemaDefinition> GroupName { get; set; }

        public static List<CytarixXmlSchemaDefinition> NodeDefs { get; set; }
    }
}
