using System.Text.RegularExpressions;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Library.Extensions;

namespace ELDALIA.CYTARIX.Batch.ValidationRules.TenantApiSettings
{
    public class TenantUrl : ValidationRule
    {
        #region Properties

        private string _errorMessage = "Invalid CYTARIX Tenant URL (IE: http(s)://client.tenant.example/)";

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }

        #endregion

        #region Methods

        public override ValidationResult Validate(object value, System.Globalization.CultureInfo cultureInfo)
        {
            if (value.IsNotNullorEmpty())
            {
                const string regex = "^https?:\\/\\/[a-zA-Z]*.+?";
                if (Regex.Match(value.ToString(), regex, RegexOptions.IgnoreCase).Success)
                    return ValidationResult.ValidResult;
                return new ValidationResult(false, ErrorMessage);
            }

            // This message does not use ErrorMessage, so setting that property changes only the
            // text for a malformed value.
            return new ValidationResult(false, "Required!");
        }

        #endregion
    }
}
