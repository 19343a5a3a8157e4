using System;

namespace ELDALIA.CYTARIX.Batch.Library.Helpers
{
    /// <summary>
    /// Outcome of a run; when IsComplete is false, Exception holds the cause if one was caught.
    /// </summary>
    public class ExecutionStatus
    {
        #region P r o p e r t i e s 

        /// <summary>
        /// Gets or sets a value indicating whether this instance is complete.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is complete; otherwise, <c>false</c>.
        /// </value>
        public bool IsComplete { get; set; }


        /// <summary>
        /// Gets or sets the exception.
        /// </summary>
        /// <value>
        /// The exception.
        /// </value>
        public Exception Exception { get; set; }

        #endregion
    }
}
