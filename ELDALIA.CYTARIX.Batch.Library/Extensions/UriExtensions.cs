/*
 * Checks a URI in three ways: whether its text is a well-formed absolute URI, and, by an HTTP GET,
 * whether a server answers with a success status. Each network check creates and disposes its own
 * HttpClient. Each one finishes once the response headers arrive, without buffering the body. A
 * failed request throws instead of returning false.
 */
using ELDALIA.CYTARIX.Batch.Data.Models;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace ELDALIA.CYTARIX.Batch.Library.Extensions
{
    public static class UriExtensions
    {
        public static bool IsValid (this Uri source)
        {
            return Uri.IsWellFormedUriString(source.ToString(), UriKind.Absolute);
        }

        public static async Task<bool>TenantIsReachableAsync (this Uri source)
        {
            using (var client = new HttpClient())
            using (var result = await client.GetAsync(source,HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
            {
                return result.IsSuccessStatusCode;
            }
        }

        public static async Task<bool> ApiKeyIsValid (this Uri source, TenantApi tenantApiModel)
        {
            using (var client = new HttpClient())
            {
                // The request goes to the endpoint that EndPoints builds from the tenant model and
                // "Server".
                var check = EndPoints.GetApiEndPoint(tenantApiModel, "Server");
                using (var result = await client.GetAsync(check, HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false))
                {
                    return result.IsSuccessStatusCode;
                }
            }
        }
    }
}
