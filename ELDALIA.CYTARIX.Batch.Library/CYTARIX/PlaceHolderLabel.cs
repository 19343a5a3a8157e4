/*
 * Builds the XML body of a label request for one username, asking for output type 48, and returns
 * null while the username is unset.
 */
namespace ELDALIA.CYTARIX.Batch.Library.CYTARIX
{
    public class PlaceHolderLabel
    {
        private string username;
        public string Username
        {
            get { return this.username; }
            set { this.username = value; }
        }

        public string GetXmlRequest()
        {
            if (username is null)
                return null;

            return $"<?xml version=\"1.0\" encoding=\"utf-8\"?><TelrinoLabelRequest><UserName>{this.Username}</UserName><Outputs><OutputType>48</OutputType></Outputs></TelrinoLabelRequest>";
        }
    }
}
