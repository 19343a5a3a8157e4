using System;

namespace ELDALIA.CYTARIX.Batch.Library.Helpers
{
    /// <summary>
    /// The outcome of one XML request: the request and response, and why it failed.
    /// </summary>
    public class ProcessedRecord
    {
        public int DataSourceIndex { get; set; }
        public bool ProcessedSuccessfully { get; set; }
        public bool PlaceHolderRequested { get; set; }
        public Exception FailedReason { get; set; }
        public string XmlRequest { get; set; }
        public string XmlResponse { get; set; }
    }
}
