using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Data.Models.SqliteSchema;
using System;

namespace ELDALIA.CYTARIX.Batch.Library.Nav
{
    public static class EndPoints
    {

        public static string GetXmlServiceEndPoint(TenantApi tenantApi)
        {
            var result = new Uri(tenantApi.Url, $"Logistics%20Server/XmlService.aspx?apiKey={tenantApi.ApiKey}");
            return result.ToString();
        }
        public static string GetXmlServiceEndPoint(CytarixApiSettings tenantApi)
        {
            // Plain concatenation, so URL must end with a slash or the path joins onto the host or
            // last segment.
            return tenantApi.URL + "Logistics%20Server/XmlService.aspx?apiKey=" + tenantApi.ApiKey;
        }

        public static string GetApiEndPoint(TenantApi tenantApi, string apiToCall, int? recordID = null)
        {
            var pageOnly = $"Logistics%20Server/{apiToCall}?apiKey={tenantApi.ApiKey}";
            // Built in both branches; with a record the OData form is used, e.g.
            // Orders(42)?apiKey=....
            var ODataProtocol = $"Logistics%20Server/{apiToCall}({recordID})?apiKey={tenantApi.ApiKey}";

            if (recordID == null)
            {
                var result = new Uri(tenantApi.Url, pageOnly);
                return result.ToString();
            }
            else
            {
                var result = new Uri(tenantApi.Url, ODataProtocol);
                return result.ToString();
            }
        }
    }
}
