/*
 * Looks up a carrier code through the tenant's XML service and writes the translated carrier,
 * service type, package type and billing payer type into the outgoing request document. For file
 * imports the code comes from the configured carrier-code column of the source row. Otherwise it
 * comes from the mapped node value, but only when the current node is the ship request's
 * CarrierCode. The same request document is returned, and it is changed only when a code was found
 * and the call succeeded.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using ELDALIA.CYTARIX.Batch.Interfaces;
using ELDALIA.CYTARIX.Batch.Library;
using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Helpers;
using ELDALIA.CYTARIX.Batch.Library.CYTARIX;
using System.Data;
using System.Xml;

namespace ELDALIA.CYTARIX.Batch.CustomActions
{
    public class CarrierCodeTranslation : ICustomActionImport
    {
        public XmlDocument CustomAction(CytarixXmlSchemaDefinition nodeDefinition, DataRow DataSourceRow, XmlDocument XmlRequestDoc, MappedXmlNodes CurrentNodeMappings)
        {
            var client = new CytarixClient();
            var apiSettings = AppSettings.TenantApiSettings;

            string carrierCode = null;

            // The flag is a string compared after upper-casing, so "true" in any letter case
            // selects the column path; any other value falls through to the XPath check.
            if(CurrentNodeMappings.IsFileImportData.ToUpper() == "TRUE")
            {
                carrierCode = DataSourceRow[AppSettings.CarrierCodeColumnName].ToString();
            }
            else if(nodeDefinition.XPath == "//TelrinoShipRequest/CarrierCode")
            {
                carrierCode = CurrentNodeMappings.Value;
            }

            // When neither branch sets a code, no service call is made and the request document is
            // returned unchanged.
            if (carrierCode != null)
            {

                var codeTranslationRequest = new CodeTranslationRequest { Username = apiSettings.Username, CarrierCode = carrierCode };

                // Blocking on Result makes this synchronous method wait for the service reply
                // before reading it.
                var response = client.XmlServiceAsync(codeTranslationRequest.GetXmlRequest()).Result;

                // On an unsuccessful response nothing is written, so the request keeps whatever
                // carrier fields it already had.
                if (response.Successful)
                {

                    var doc = new XmlDocument();
                    doc.LoadXml(response.Content);

                    XmlNode carrierNode = XmlHelper.makeXPath(XmlRequestDoc, "//*/Carrier");
                    carrierNode.InnerText = doc.SelectSingleNode("//TelrinoCodeTranslationResponse/Carrier").InnerText;

                    XmlNode serviceTypeNode = XmlHelper.makeXPath(XmlRequestDoc, "//*/ServiceType");
                    serviceTypeNode.InnerText = doc.SelectSingleNode("//TelrinoCodeTranslationResponse/ServiceType").InnerText;

                    XmlNode packageTypeNode = XmlHelper.makeXPath(XmlRequestDoc, "//*/Packages/Package/PackageType");
                    packageTypeNode.InnerText = doc.SelectSingleNode("//TelrinoCodeTranslationResponse/PackageType").InnerText;

                    XmlNode payerTypeNode = XmlHelper.makeXPath(XmlRequestDoc, "//*/Billing/PayerType");
                    var payerTypeValue = doc.SelectSingleNode("//TelrinoCodeTranslationResponse/BillingPayerType").InnerText;
                    // An empty or null payer type from the translation falls back to "1".
                    payerTypeNode.InnerText = payerTypeValue.IsNotNullorEmpty() ? payerTypeValue : "1";
                }
            }

            return XmlRequestDoc;
        }
    }
}
