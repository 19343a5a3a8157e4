using System;

namespace ELDALIA.CYTARIX.Batch.Library.Helpers
{
    /// <summary>
    /// A placeholder label requested for a source row that CYTARIX rejected.
    /// </summary>
    public class PlaceHolder
    {
        public int DataSourceIndex { get; set; }
        public bool ProcessedSuccessfully { get; set; }
        public Exception FailedReason { get; set; }
        public string PlaceHolderXmlRequest { get; set; }
        public string PlaceHolderXmlResponse { get; set; }
    }
}
