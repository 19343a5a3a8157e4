/*
 * Builds the URLs for the Logistics Server API from a tenant's base URL and API key, appending the
 * key as the apiKey query value.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System;

namespace ELDALIA.CYTARIX.Batch.Library.Nav
{
    public static class EndPoints
    {

        public static string GetXmlServiceEndPoint(TenantApi tenantApi)
        {
            return new Uri(tenantApi.Url, $"Logistics%20Server/XmlService.aspx?apiKey={tenantApi.ApiKey}").ToString();
        }
        public static string GetXmlServiceEndPoint(CytarixApiSettings tenantApi)
        {
            // Plain string concatenation, so URL must end with a slash for the path to join
            // correctly.
            return tenantApi.URL + "Logistics%20Server/XmlService.aspx?apiKey=" + tenantApi.ApiKey;
        }

        public static string GetApiEndPoint(TenantApi tenantApi, string apiToCall, int? recordID = null)
        {
            // With recordID 5 and apiToCall "Orders" the path is Orders(5)?apiKey=...; without an
            // ID it is Orders?apiKey=....
            var pageOnly = $"Logistics%20Server/{apiToCall}?apiKey={tenantApi.ApiKey}";
            var oDataProtocol = $"Logistics%20Server/{apiToCall}({recordID})?apiKey={tenantApi.ApiKey}";

            if (recordID == null)
            {
                return new Uri(tenantApi.Url, pageOnly).ToString();
            }
            else
            {
                return new Uri(tenantApi.Url, oDataProtocol).ToString();
            }
        }
    }
}
