/*
 * Copies the GUID of the type "1" label output from the export response into the row's LabelGuid
 * column. This happens only when the schema definition's XPath is this class's own name prefixed
 * with a tilde; for any other definition the row is returned untouched.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Interfaces;
using System;
using System.Data;
using System.Xml;

namespace ELDALIA.CYTARIX.Batch.CustomActions
{
    public class CarrierLabel : ICustomActionExport
    {
        public DataRow CustomAction(BatchJob batchJob, DataRow DataSourceRow, XmlDocument XmlResponseDoc, CytarixXmlSchemaDefinition schemaDefinition)
        {

            if (schemaDefinition.XPath == "~ELDALIA.CYTARIX.Batch.CustomActions.CarrierLabel")
            {
                // Each matching Output node is checked, so if several have type 1, the last one
                // processed overwrites LabelGuid.
                foreach (XmlNode output in XmlResponseDoc.SelectNodes("//*/Packages/Package/Labels/Output"))
                {
                    if (output.SelectSingleNode("Type").InnerText == "1")
                    {
                        if (output.SelectSingleNode("Guid") != null)
                        {
                            DataSourceRow["LabelGuid"] = output.SelectSingleNode("Guid").InnerText;
                        }
                        else
                        {
                            // A type-1 output without a Guid element still fills the column, with
                            // this message in place of a GUID.
                            DataSourceRow["LabelGuid"] = "No Label (OutputType of 1) Available";
                        }
                    }
                }
            }

            return DataSourceRow;
        }
    }
}
