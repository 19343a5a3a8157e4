/*
 * A WPF validation rule that rejects a null or empty value with ErrorMessage, which defaults to
 * "Required!", and accepts any other value.
 */
using System.Globalization;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Library.Extensions;

namespace ELDALIA.CYTARIX.Batch.ValidationRules.NewJob
{
    public class JobName : ValidationRule
    {
        #region Properties

        private string _errorMessage = "Required!";

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The IsNotNullorEmpty extension decides emptiness, so what counts as empty follows that
        /// method; the public setter lets each use of the rule supply its own text.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            //Checks for Null or Empty Values
            if (!value.IsNotNullorEmpty()) return new ValidationResult(false, ErrorMessage);
            return ValidationResult.ValidResult;
        }

        #endregion
    }
}
