/*
 * Builds the XML body of a code translation request from a username and a carrier code, both set
 * through properties before the call. GetXmlRequest returns null until both values are set.
 */
namespace ELDALIA.CYTARIX.Batch.Library.CYTARIX
{
    public class CodeTranslationRequest
    {
        private string username;
        public string Username
        {
            get { return this.username; }
            set { this.username = value; }
        }

        private string carrierCode;
        public string CarrierCode
        {
            get { return this.carrierCode; }
            set { this.carrierCode = value; }
        }

        /// <summary>
        /// The XML is built fresh on every call, so a change to either property shows up in the
        /// next request.
        /// </summary>
        public string GetXmlRequest()
        {
            if (username is null || carrierCode is null)
                return null;

            // Values are escaped, so an ampersand or angle bracket in a username or code stays
            // text.
            return $"<?xml version=\"1.0\" encoding=\"utf-8\"?><TelrinoCodeTranslationRequest><UserName>{System.Security.SecurityElement.Escape(this.Username)}</UserName><CustomCarrierCode>{System.Security.SecurityElement.Escape(this.CarrierCode)}</CustomCarrierCode></TelrinoCodeTranslationRequest>";
        }
    }
}
