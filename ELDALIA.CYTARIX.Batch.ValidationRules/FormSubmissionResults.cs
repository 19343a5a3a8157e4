/*
 * Gathers a form submission's messages together with one ModalType that classifies the whole set.
 */
using System.Collections.Generic;
using static ELDALIA.CYTARIX.Batch.Library.StaticTypes;

namespace ELDALIA.CYTARIX.Batch.ValidationRules
{
    public class FormSubmissionResults
    {
        #region Properties

        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check.
        /// </summary>
        public List<FormSubmissionResult> Results { get; set; } = new List<FormSubmissionResult>();

        public ModalType ResultsType { get; set; }

        #endregion
    }
}
