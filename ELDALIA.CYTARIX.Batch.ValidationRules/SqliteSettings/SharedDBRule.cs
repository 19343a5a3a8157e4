/*
 * A WPF validation rule that passes any value the IsNotNullorEmpty extension accepts and otherwise
 * fails with ErrorMessage, which starts as "Required!".
 */
using System.Globalization;
using System.Windows.Controls;
using ELDALIA.CYTARIX.Batch.Library.Extensions;

namespace ELDALIA.CYTARIX.Batch.ValidationRules.SqliteSettings
{
    public class SharedDBRule : ValidationRule
    {
        #region Properties

        private string _errorMessage = "Required!";
        public string ErrorMessage {
            get { return _errorMessage; }
            set { _errorMessage = value; }
        }
        #endregion

        #region Methods

        /// <summary>
        /// The checks are inverted compared with the similar rules: the valid case returns first,
        /// and the failure is the fall-through, with the same outcome for every value.
        /// </summary>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            //Checks for Null or Empty Values
            if (value.IsNotNullorEmpty())
                return ValidationResult.ValidResult;
            return new ValidationResult(false, ErrorMessage);
        }

        #endregion
    }
}
