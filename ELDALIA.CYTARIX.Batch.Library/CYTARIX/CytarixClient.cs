using ELDALIA.CYTARIX.Batch.Library.Extensions;
using ELDALIA.CYTARIX.Batch.Library.Nav;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace ELDALIA.CYTARIX.Batch.Library.CYTARIX
{
    /// <summary>
    /// Posts XML documents to the CYTARIX XML service named by the saved API settings.
    /// </summary>
    public class CytarixClient
    {
        private static readonly HttpClient httpClient = new HttpClient();

        /// <summary>
        /// True when the saved settings hold a URL, a user name and an API key, and the URL is
        /// absolute.
        /// </summary>
        public bool ApiSettingsValid()
        {
            var settings = AppSettings.TenantApiSettings;
            return settings.URL.IsNotNullorEmpty() && settings.Username.IsNotNullorEmpty() && settings.ApiKey.IsNotNullorEmpty()
                && Uri.IsWellFormedUriString(settings.URL, UriKind.Absolute);
        }

        public async Task<CytarixClientResponse> XmlServiceAsync(string xml)
        {
            var endPoint = EndPoints.GetXmlServiceEndPoint(AppSettings.TenantApiSettings);
            using (var content = new StringContent(xml, Encoding.UTF8, "text/xml"))
            {
                var response = await httpClient.PostAsync(endPoint, content).ConfigureAwait(false);
                return new CytarixClientResponse
                {
                    Successful = response.IsSuccessStatusCode,
                    Content = await response.Content.ReadAsStringAsync().ConfigureAwait(false),
                    Response = response
                };
            }
        }
    }

    public class CytarixClientResponse
    {
        public bool Successful { get; set; }
        public string Content { get; set; }
        public HttpResponseMessage Response { get; set; }
    }
}
