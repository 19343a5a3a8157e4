/*
 * A WPF validation rule that requires a value: anything IsNotNullorEmpty accepts is valid, and the
 * rest fail with ErrorMessage, "Required!" by default.
 */
using System.Globalization;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Library.Extensions;

namespace ELDALIA.CYTARIX.Batch.ValidationRules.TenantApiSettings
{
    public class ApiKey : ValidationRule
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
        /// Only presence is checked; a value's length, format and content are not examined, and the
        /// culture argument is ignored.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            if (value.IsNotNullorEmpty())
                return ValidationResult.ValidResult;
            return new ValidationResult(false, ErrorMessage);
        }

        #endregion
    }
}
