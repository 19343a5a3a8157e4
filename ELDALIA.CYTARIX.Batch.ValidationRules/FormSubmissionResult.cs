/*
 * Holds the text of one message from a form submission.
 */
namespace ELDALIA.CYTARIX.Batch.ValidationRules
{
    public class FormSubmissionResult
    {
        public string Message { get; set; }
    }
}
