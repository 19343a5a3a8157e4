/*
 * A WPF validation rule that fails every value it is given, reporting whatever text ErrorMessage
 * holds.
 */
using System.Globalization;
using System.Windows.Controls;

namespace ELDALIA.CYTARIX.Batch.ValidationRules
{
    public class CustomError : ValidationRule
    {
        #region Properties

        private string _errorMessage = "";
        public string ErrorMessage {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }
        #endregion

        #region Methods
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // The value and culture are ignored, so this result is returned on every call.
            return new ValidationResult(false, ErrorMessage);
        }
        #endregion
    }
}
